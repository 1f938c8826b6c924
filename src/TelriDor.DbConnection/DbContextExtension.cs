/*
 * Type helpers for IDbContext: IsDbContext is true only for a non-null value implementing
 * IDbContext, and AsDbContext downcasts to the concrete DbContext or throws
 * NotImplementedException for any other implementation.
 */
using System;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// IDbContext的截面类
    /// </summary>
    public static class DbContextExtension
    {
        public static bool IsDbContext<T>(this T db)
        {
            if (db == null)
                return false;
            if (!(db is IDbContext))
                return false;
            return db is IDbContext;
        }

        public static DbContext AsDbContext(this IDbContext db)
        {
            if (db is DbContext)
                return db as DbContext;

            throw new NotImplementedException("接口未实现DbContext，不支持类型转换");
        }
    }
}
