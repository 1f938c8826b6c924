/*
 * Extension methods that take the SqlSugar client out of an IORMContext, which must be a
 * SqlSugarContext, and hand out SqlSugar query, delete, insert, update and ADO objects from it.
 * The timeout and transaction overloads write their values onto the client's Ado object before
 * returning, so the settings are held on the client and not passed with a single command. A
 * timeout of zero or null, or a null transaction, leaves the current setting as it is.
 */
using System.Data;
using SqlSugar;

namespace JalviTec.ORM;

public static class SqlSugarContextExtensions
{
    /// <summary>
    /// Returns null, not an exception, when the context is any other IORMContext implementation.
    /// </summary>
    internal static ISqlSugarClient Client(this IORMContext dbContext) =>
        (dbContext as SqlSugarContext)?.SqlSugarClient;

    internal static ISqlSugarClient Client(this IORMContext dbContext, IDbTransaction transaction = null,
        int? timeout = 0)
    {
        // Unlike the parameterless overload, a context of another type fails here with
        // ORMException.
        if (dbContext is not SqlSugarContext) throw new ORMException("IORMContext接口未实现SqlSugarContext");
        var client = dbContext.Client();
        if (timeout > 0) client.Ado.CommandTimeOut = timeout.Value;

        if (transaction != null) client.Ado.Transaction = transaction;
        return (dbContext as SqlSugarContext)?.SqlSugarClient;
    }

    /// <summary>
    /// These builders assume a SqlSugarContext; for any other context the cast yields null and the
    /// call throws NullReferenceException.
    /// </summary>
    internal static ISugarQueryable<T> QueryObj<T>(this IORMContext dbContext)
    {
        return (dbContext as SqlSugarContext).SqlSugarClient.Queryable<T>();
    }

    internal static SqlSugar.IDeleteable<T> DeleteObj<T>(this IORMContext dbContext, T deleteObj = null) where T : class, new()
    {
        // A null argument selects the Deleteable overload that takes no entity, instead of passing
        // null on to SqlSugar.
        if (deleteObj == null) return (dbContext as SqlSugarContext).SqlSugarClient.Deleteable<T>();
        return (dbContext as SqlSugarContext).SqlSugarClient.Deleteable<T>(deleteObj);
    }

    internal static SqlSugar.IInsertable<T> InsertObj<T>(this IORMContext dbContext, T entity) where T : class, new()
    {
        return (dbContext as SqlSugarContext).SqlSugarClient.Insertable<T>(entity);
    }

    internal static SqlSugar.IUpdateable<T> UpdateObj<T>(this IORMContext dbContext, T entity) where T : class, new()
    {
        return (dbContext as SqlSugarContext).SqlSugarClient.Updateable<T>(entity);
    }

    internal static SqlSugar.IAdo Ado(this IORMContext dbContext, CommandType? commandType = null,
        IDbTransaction transaction = null, int? timeout = null)
    {
        var adoClient = dbContext.Client().Ado;
        // Only StoredProcedure changes the Ado; every other command type leaves it in its current
        // mode.
        switch (commandType.ToDefault())
        {
            case CommandType.StoredProcedure:
                adoClient = adoClient.UseStoredProcedure();
                break;
        }

        if (transaction != null) adoClient.Transaction = transaction;
        // With a null timeout the lifted comparison is false, so the current timeout stays.
        if (timeout > 0) adoClient.CommandTimeOut = timeout.Value;

        return adoClient;
    }

    /// <summary>
    /// 设置SqlSugarClient
    /// </summary>
    /// <param name="dbContext"></param>
    /// <param name="timeout"></param>
    public static IORMContext Set(this IORMContext dbContext, int? timeout = 0,
        IDbTransaction transaction = null)
    {
        // Contexts of any other type are returned untouched; returning the context lets calls be
        // chained.
        if (dbContext is SqlSugarContext sqlSugarContext)
        {
            if (timeout > 0) sqlSugarContext.Ado.CommandTimeOut = timeout.Value;

            if (transaction != null) sqlSugarContext.Ado.Transaction = transaction;
        }

        return dbContext;
    }
}
