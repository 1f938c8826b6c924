/*
 * Collects column choices for inserting a set of entities and builds a fresh SqlSugar insert from
 * them on every execute call, so calling two execute methods inserts the entities twice. Execute
 * returns the new identity as a long and ExecuteReturnIdentity returns it as an int.
 * ExecuteCommand returns the affected-row count, and ExecuteCommandIdentityIntoEntity writes the
 * identities back into the entities.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SqlSugar;

namespace JalviTec.ORM.SqlSugarExs;

internal class SqlSugarInsertable<T> : IInsertable<T>
    where T : class, new()
{
    protected readonly IList<Expression<Func<T, object>>> handleColumns;
    protected readonly IList<Expression<Func<T, object>>> ignoreColumns;

    protected IEnumerable<T> entitys;
    private readonly IORMContext dbContext;
    private readonly ISqlSugarClient sqlSugarClient;

    internal SqlSugarInsertable(IORMContext dbContext, IEnumerable<T> entitys)
    {
        this.entitys = entitys;
        this.dbContext = dbContext;
        sqlSugarClient = dbContext.Client();
        handleColumns = new List<Expression<Func<T, object>>>();
        ignoreColumns = new List<Expression<Func<T, object>>>();
    }

    private SqlSugar.IInsertable<T> Invoker()
    {
        // Column choices are replayed in order: all InsertColumns expressions first, then all
        // IgnoreColumns expressions.
        var insable = dbContext.Client().Insertable<T>(entitys);

        foreach (var column in handleColumns) insable = insable.InsertColumns(column);
        foreach (var column in ignoreColumns) insable = insable.IgnoreColumns(column);
        return insable;
    }

    public IInsertable<T> IgnoreColumns(Expression<Func<T, object>> columnsExpression)
    {
        ignoreColumns.Add(columnsExpression);
        return this;
    }

    public IInsertable<T> InsertColumns(Expression<Func<T, object>> columnsExpression)
    {
        handleColumns.Add(columnsExpression);
        return this;
    }

    public long Execute()
    {
        // Returns SqlSugar's big identity value, not the row count.
        return Invoker().ExecuteReturnBigIdentity();
    }

    public bool ExecuteCommandIdentityIntoEntity()
    {
        return Invoker().ExecuteCommandIdentityIntoEntity();
    }

    public int ExecuteCommand()
    {
        return Invoker().ExecuteCommand();
    }

    public int ExecuteReturnIdentity()
    {
        return Invoker().ExecuteReturnIdentity();
    }
}
