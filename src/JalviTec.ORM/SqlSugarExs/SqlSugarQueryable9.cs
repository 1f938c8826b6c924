using System;
using System.Linq.Expressions;
using SqlSugar;

namespace JalviTec.ORM.SqlSugarExs;

/// <summary>
/// Wraps a SqlSugar query joining 9 tables; the joins are given by a SqlJoinInfos lambda, by a
/// bool lambda (inner join), or by InnerJoin/LeftJoin on the query before.
/// </summary>
public class SqlSugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> : SqlSugarQueryable<T>, IQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9>
{
    protected ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> joinQueryable;

    internal SqlSugarQueryable(IORMContext dbContext) : base(dbContext)
    {
    }

    internal SqlSugarQueryable(IORMContext dbContext, ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> sugarQueryable) : base(dbContext, sugarQueryable)
    {
        joinQueryable = sugarQueryable;
    }

    internal SqlSugarQueryable(IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, SqlJoinInfos>> joinExpression)
        : this(dbContext, dbContext.Client().Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(SqlJoinInfosConverter.ToJoinQueryInfos<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, JoinQueryInfos>>(joinExpression)))
    {
    }

    /// <summary>
    /// Starts the join from a bool lambda: every table after the first is inner joined on it.
    /// </summary>
    public IQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Queryable(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression)
    {
        return new SqlSugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(dbContext, dbContext.Client().Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(joinExpression));
    }

    public new IQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, bool>> expression)
    {
        joinQueryable.Where(expression);
        return this;
    }

    public IQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression)
    {
        joinQueryable.Where(expression);
        return this;
    }

    public IQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression)
    {
        return new SqlSugarQueryable<TResult>(dbContext, joinQueryable.Select(expression));
    }
}
