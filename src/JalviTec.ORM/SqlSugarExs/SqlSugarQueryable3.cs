using System;
using System.Linq.Expressions;
using SqlSugar;

namespace JalviTec.ORM.SqlSugarExs;

/// <summary>
/// Wraps a SqlSugar query joining 3 tables; the joins are given by a SqlJoinInfos lambda, by a
/// bool lambda (inner join), or by InnerJoin/LeftJoin on the query before.
/// </summary>
public class SqlSugarQueryable<T, T2, T3> : SqlSugarQueryable<T>, IQueryable<T, T2, T3>
{
    protected ISugarQueryable<T, T2, T3> joinQueryable;

    internal SqlSugarQueryable(IORMContext dbContext) : base(dbContext)
    {
    }

    internal SqlSugarQueryable(IORMContext dbContext, ISugarQueryable<T, T2, T3> sugarQueryable) : base(dbContext, sugarQueryable)
    {
        joinQueryable = sugarQueryable;
    }

    internal SqlSugarQueryable(IORMContext dbContext, Expression<Func<T, T2, T3, SqlJoinInfos>> joinExpression)
        : this(dbContext, dbContext.Client().Queryable<T, T2, T3>(SqlJoinInfosConverter.ToJoinQueryInfos<Func<T, T2, T3, JoinQueryInfos>>(joinExpression)))
    {
    }

    /// <summary>
    /// Starts the join from a bool lambda: every table after the first is inner joined on it.
    /// </summary>
    public IQueryable<T, T2, T3> Queryable(Expression<Func<T, T2, T3, bool>> joinExpression)
    {
        return new SqlSugarQueryable<T, T2, T3>(dbContext, dbContext.Client().Queryable<T, T2, T3>(joinExpression));
    }

    public new IQueryable<T, T2, T3> Where(Expression<Func<T, bool>> expression)
    {
        joinQueryable.Where(expression);
        return this;
    }

    public IQueryable<T, T2, T3> Where(Expression<Func<T, T2, T3, bool>> expression)
    {
        joinQueryable.Where(expression);
        return this;
    }

    public IQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression)
    {
        return new SqlSugarQueryable<TResult>(dbContext, joinQueryable.Select(expression));
    }

    public IQueryable<T, T2, T3> OrderBy(Expression<Func<T, T2, T3, object>> expression)
    {
        joinQueryable.OrderBy(expression);
        return this;
    }

    public IQueryable<T, T2, T3, T4> InnerJoin<T4>(Expression<Func<T, T2, T3, T4, bool>> joinExpression)
    {
        return new SqlSugarQueryable<T, T2, T3, T4>(dbContext, joinQueryable.InnerJoin(joinExpression));
    }

    public IQueryable<T, T2, T3, T4> LeftJoin<T4>(Expression<Func<T, T2, T3, T4, bool>> joinExpression)
    {
        return new SqlSugarQueryable<T, T2, T3, T4>(dbContext, joinQueryable.LeftJoin(joinExpression));
    }
}
