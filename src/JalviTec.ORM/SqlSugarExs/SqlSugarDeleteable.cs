/*
 * Collects delete conditions, and on Execute builds a SqlSugar delete for T with every collected
 * condition applied as a Where, returning the affected-row count. Each Execute builds a new delete
 * on the client taken at construction, so repeated calls run all conditions again.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SqlSugar;

namespace JalviTec.ORM.SqlSugarExs;

internal class SqlSugarDeleteable<T> : IDeleteable<T>
    where T : class, new()
{
    private readonly List<Expression<Func<T, bool>>> _whereConditions;

    private readonly IORMContext dbContext;
    private readonly ISqlSugarClient sqlSugarClient;

    internal SqlSugarDeleteable(IORMContext dbContext)
    {
        this.dbContext = dbContext;
        sqlSugarClient = dbContext.Client();
        _whereConditions = new List<Expression<Func<T, bool>>>();
    }

    public long Execute()
    {
        var delable = sqlSugarClient.Deleteable<T>();
        foreach (var condition in _whereConditions) delable = delable.Where(condition);
        return delable.ExecuteCommand();
    }

    public IDeleteable<T> Where(Expression<Func<T, bool>> keysExpression)
    {
        _whereConditions.Add(keysExpression);
        return this;
    }
}
