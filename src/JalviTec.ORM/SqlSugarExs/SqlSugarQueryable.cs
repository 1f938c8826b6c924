/*
 * Wraps a SqlSugar ISugarQueryable<T> behind the library's IQueryable<T> and forwards each call to
 * the wrapped queryable ab. Clause methods such as Where, OrderBy and GroupBy change this wrapper
 * and return it, so one wrapper collects clauses across calls and carries them into any later use.
 * Terminal methods such as ToList, Count, First, Any and the aggregates run the query built so
 * far. MergeTable, the typed Select and the join methods return new wrappers around the queryable
 * SqlSugar returns, sharing the same context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using SqlSugar;

namespace JalviTec.ORM.SqlSugarExs;

public class SqlSugarQueryable<T> : IQueryable<T>
{
    protected IORMContext dbContext;
    /// <summary>
    /// Holds the whole query state. The OrderBy methods replace it with SqlSugar's return value,
    /// while Where, Having, GroupBy, Skip, Take, Distinct, AS and the string Select discard that
    /// return value and rely on SqlSugar changing ab itself.
    /// </summary>
    protected ISugarQueryable<T> ab;

    internal SqlSugarQueryable(IORMContext dbContext)
    {
        this.dbContext = dbContext;
        // Client() yields null for a context that is not a SqlSugarContext, so construction throws
        // there.
        ab = dbContext.Client().Queryable<T>();
    }

    /// <summary>
    /// Wraps queryables that SqlSugar returns for merged, projected or joined queries.
    /// </summary>
    internal SqlSugarQueryable(IORMContext dbContext, ISugarQueryable<T> sugarQueryable)
    {
        this.dbContext = dbContext;
        ab = sugarQueryable;
    }

    public List<T> ToList()
    {
        return ab.ToList();
    }

    public DataTable ToDataTable()
    {
        return ab.ToDataTable();
    }

    public string ToSqlString()
    {
        // Builds the SQL text for the clauses collected so far.
        return ab.ToSqlString();
    }

    public IQueryable<T> MergeTable()
    {
        // The merged queryable goes into a new wrapper; add later clauses to the returned object,
        // not to this one.
        return new SqlSugarQueryable<T>(dbContext, ab.MergeTable());
    }

    /// <summary>
    /// The tree overloads forward directly; rootValue is the parent-id value that marks the
    /// top-level rows.
    /// </summary>
    public List<T> ToTree(string childPropertyName, string parentIdPropertyName, object rootValue,
        string primaryKeyPropertyName)
    {
        return ab.ToTree(childPropertyName, parentIdPropertyName, rootValue,
            primaryKeyPropertyName);
    }

    public List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression,
        Expression<Func<T, object>> parentIdExpression, object rootValue)
    {
        return ab.ToTree(childListExpression, parentIdExpression, rootValue);
    }

    public List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression,
        Expression<Func<T, object>> parentIdExpression, object rootValue,
        Expression<Func<T, object>> primaryKeyExpression)
    {
        return ab.ToTree(childListExpression, parentIdExpression, rootValue,
            primaryKeyExpression);
    }

    /// <summary>
    /// The childIds overloads pass the extra id array through unchanged.
    /// </summary>
    public List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression,
        Expression<Func<T, object>> parentIdExpression, object rootValue, object[] childIds)
    {
        return ab.ToTree(childListExpression, parentIdExpression, rootValue, childIds);
    }

    public List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression,
        Expression<Func<T, object>> parentIdExpression, object rootValue, object[] childIds,
        Expression<Func<T, object>> primaryKeyExpression)
    {
        return ab.ToTree(childListExpression, parentIdExpression, rootValue, childIds, primaryKeyExpression);
    }

    /// <summary>
    /// Follows parentIdExpression upward from the row whose key is primaryKeyValue; the next
    /// overload also passes a filter for the parents.
    /// </summary>
    public List<T> ToParentList(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue)
    {
        return ab.ToParentList(parentIdExpression, primaryKeyValue);
    }

    public List<T> ToParentList(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue,
        Expression<Func<T, bool>> parentWhereExpression)
    {
        return ab.ToParentList(parentIdExpression, primaryKeyValue, parentWhereExpression);
    }

    /// <summary>
    /// isContainOneself defaults to true, so the starting row is included unless false is passed.
    /// </summary>
    public List<T> ToChildList(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue,
        bool isContainOneself = true)
    {
        return ab.ToChildList(parentIdExpression, primaryKeyValue, isContainOneself);
    }

    public List<T> ToChildList(Expression<Func<T, object>> parentIdExpression, object[] primaryKeyValues,
        bool isContainOneself = true)
    {
        return ab.ToChildList(parentIdExpression, primaryKeyValues, isContainOneself);
    }

    /// <summary>
    /// Runs a count over the clauses collected so far; the expression overload adds its condition
    /// to that count.
    /// </summary>
    public int Count()
    {
        return ab.Count();
    }

    public int Count(Expression<Func<T, bool>> expression)
    {
        return ab.Count(expression);
    }

    public IQueryable<T> OrderBy(string orderByFields)
    {
        ab = ab.OrderBy(orderByFields);
        return this;
    }

    public IQueryable<T> OrderByIF(bool isOrderBy, string orderByFields)
    {
        ab = ab.OrderByIF(isOrderBy, orderByFields);
        return this;
    }

    /// <summary>
    /// The expression overloads pass OrderByType.Asc explicitly. The descending IF variant reuses
    /// OrderByIF with Desc, so a false flag adds no ordering.
    /// </summary>
    public IQueryable<T> OrderBy(Expression<Func<T, object>> expression)
    {
        ab = ab.OrderBy(expression, OrderByType.Asc);
        return this;
    }

    public IQueryable<T> OrderByDescending(Expression<Func<T, object>> expression)
    {
        ab = ab.OrderByDescending(expression);
        return this;
    }

    public IQueryable<T> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression)
    {
        ab = ab.OrderByIF(isOrderBy, expression, OrderByType.Asc);
        return this;
    }

    public IQueryable<T> OrderByDescendingIF(bool isOrderBy, Expression<Func<T, object>> expression)
    {
        ab = ab.OrderByIF(isOrderBy, expression, OrderByType.Desc);
        return this;
    }

    /// <summary>
    /// Single and First run the query immediately; the expression overloads add their condition
    /// just for that call.
    /// </summary>
    public T Single()
    {
        return ab.Single();
    }

    public T Single(Expression<Func<T, bool>> expression)
    {
        return ab.Single(expression);
    }

    public T First()
    {
        return ab.First();
    }

    public T First(Expression<Func<T, bool>> expression)
    {
        return ab.First(expression);
    }

    /// <summary>
    /// The string overloads of Max, Min and Sum all take the field name through a parameter called
    /// maxField and pass it on as given.
    /// </summary>
    public TResult Max<TResult>(string maxField)
    {
        return ab.Max<TResult>(maxField);
    }

    public TResult Max<TResult>(Expression<Func<T, TResult>> expression)
    {
        return ab.Max(expression);
    }

    public TResult Min<TResult>(string maxField)
    {
        return ab.Min<TResult>(maxField);
    }

    public TResult Min<TResult>(Expression<Func<T, TResult>> expression)
    {
        return ab.Min(expression);
    }

    public TResult Sum<TResult>(string maxField)
    {
        return ab.Sum<TResult>(maxField);
    }

    public TResult Sum<TResult>(Expression<Func<T, TResult>> expression)
    {
        return ab.Sum(expression);
    }

    /// <summary>
    /// Projection gives a wrapper of the result type around SqlSugar's projected queryable; this
    /// wrapper keeps its own state.
    /// </summary>
    public IQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression)
    {
        return new SqlSugarQueryable<TResult>(dbContext, ab.Select(expression));
    }

    public IQueryable<T> Select(string select)
    {
        // Unlike the typed Select, the element type stays T and this same wrapper is returned.
        ab.Select(select);
        return this;
    }

    public IQueryable<T> Having(Expression<Func<T, bool>> expression)
    {
        ab.Having(expression);
        return this;
    }

    public IQueryable<T> HavingIF(bool isHaving, Expression<Func<T, bool>> expression)
    {
        ab.HavingIF(isHaving, expression);
        return this;
    }

    public IQueryable<T> Having(string whereString, object parameters = null)
    {
        ab.Having(whereString, parameters);
        return this;
    }

    public IQueryable<T> Where(Expression<Func<T, bool>> expression)
    {
        ab.Where(expression);
        return this;
    }

    /// <summary>
    /// parameters supplies the values for the placeholders in whereString and may be null when the
    /// string has none.
    /// </summary>
    public IQueryable<T> Where(string whereString, object parameters = null)
    {
        ab.Where(whereString, parameters);
        return this;
    }

    /// <summary>
    /// The IF variants add the clause only when the flag is true; otherwise the query is left as it
    /// was.
    /// </summary>
    public IQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression)
    {
        ab.WhereIF(isWhere, expression);
        return this;
    }

    public IQueryable<T> WhereIF(bool isWhere, string whereString, object parameters = null)
    {
        ab.WhereIF(isWhere, whereString, parameters);
        return this;
    }

    public IQueryable<T> GroupBy(Expression<Func<T, object>> expression)
    {
        ab.GroupBy(expression);
        return this;
    }

    public IQueryable<T> GroupBy(string groupFileds)
    {
        ab.GroupBy(groupFileds);
        return this;
    }

    public IQueryable<T> GroupByIF(bool isGroupBy, Expression<Func<T, object>> expression)
    {
        ab.GroupByIF(isGroupBy, expression);
        return this;
    }

    public IQueryable<T> GroupByIF(bool isGroupBy, string groupFields)
    {
        ab.GroupByIF(isGroupBy, groupFields);
        return this;
    }

    /// <summary>
    /// Skip and Take set paging: Skip(20) followed by Take(10) yields rows 21 to 30 of the ordered
    /// result.
    /// </summary>
    public IQueryable<T> Skip(int index)
    {
        ab.Skip(index);
        return this;
    }

    public IQueryable<T> Take(int num)
    {
        ab.Take(num);
        return this;
    }

    public IQueryable<T> Distinct()
    {
        ab.Distinct();
        return this;
    }

    /// <summary>
    /// Queries the given table name in place of the mapped one.
    /// </summary>
    public IQueryable<T> AS(string tableName)
    {
        ab.AS(tableName);
        return this;
    }

    /// <summary>
    /// Runs an existence check over the current clauses, with the extra condition when one is
    /// given.
    /// </summary>
    public bool Any(Expression<Func<T, bool>> expression)
    {
        return ab.Any(expression);
    }

    public bool Any()
    {
        return ab.Any();
    }

    /// <summary>
    /// Each join returns a two-type wrapper around the joined queryable, and further clauses go on
    /// that wrapper; the IF variants pass their flag through.
    /// </summary>
    public IQueryable<T, T2> InnerJoin<T2>(Expression<Func<T, T2, bool>> joinExpression)
    {
        return new SqlSugarQueryable<T, T2>(dbContext, ab.InnerJoin(joinExpression));
    }

    public IQueryable<T, T2> InnerJoinIF<T2>(bool isJoin, Expression<Func<T, T2, bool>> joinExpression)
    {
        return new SqlSugarQueryable<T, T2>(dbContext, ab.InnerJoinIF(isJoin, joinExpression));
    }

    public IQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> joinExpression)
    {
        return new SqlSugarQueryable<T, T2>(dbContext, ab.LeftJoin(joinExpression));
    }

    public IQueryable<T, T2> LeftJoinIF<T2>(bool isJoin, Expression<Func<T, T2, bool>> joinExpression)
    {
        return new SqlSugarQueryable<T, T2>(dbContext, ab.LeftJoinIF(isJoin, joinExpression));
    }
}
