// Stand-in replacement for the SqlSugar library: a query joining 2 tables; a lambda's parameters
// name the first tables in order.
using System;
using System.Linq.Expressions;

namespace SqlSugar
{
    /// <summary>
    /// Declares fewer members than SqlSugar's two-table ISugarQueryable, which also has Having and
    /// OrderByIF overloads over both tables.
    /// </summary>
    public interface ISugarQueryable<T, T2> : ISugarQueryable<T>
    {
        new ISugarQueryable<T, T2> Where(Expression<Func<T, bool>> expression);
        new ISugarQueryable<T, T2> Where(string whereString, object parameters = null);
        new ISugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
        new ISugarQueryable<T, T2> WhereIF(bool isWhere, string whereString, object parameters = null);
        new ISugarQueryable<T, T2> OrderBy(string orderByFields);
        new ISugarQueryable<T, T2> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
        ISugarQueryable<T, T2> Where(Expression<Func<T, T2, bool>> expression);
        ISugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression);
        ISugarQueryable<T, T2> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc);
        ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression);
        ISugarQueryable<T, T2> GroupBy(Expression<Func<T, T2, object>> expression);
        ISugarQueryable<T, T2, T3> InnerJoin<T3>(Expression<Func<T, T2, T3, bool>> joinExpression);
        ISugarQueryable<T, T2, T3> InnerJoin<T3>(ISugarQueryable<T3> joinQueryable, Expression<Func<T, T2, T3, bool>> joinExpression);
        ISugarQueryable<T, T2, T3> LeftJoin<T3>(Expression<Func<T, T2, T3, bool>> joinExpression);
    }
}
