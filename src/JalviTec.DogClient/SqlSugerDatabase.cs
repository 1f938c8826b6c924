/*
 * Creates a new SqlSugar client for a SQL Server connection string, with the connection opened and
 * closed around each operation. The caller owns the returned instance and disposes it, as
 * AppIDentity.UUID does.
 */
using SqlSugar;

namespace JalviTec.DogClient
{
    /// <summary>
    /// 数据库
    /// </summary>
    public static class SqlSugerDatabase
    {
        /// <summary>
        /// 创建默认的ORM数据库
        /// </summary>
        /// <returns></returns>
        public static ISqlSugarClient Db(string connectionString)
        {
            // The SQL logging hook is registered with an empty body, so executed statements are
            // not recorded.
            var db = new SqlSugarScope(new ConnectionConfig()
            {
                DbType = DbType.SqlServer,
                ConnectionString = connectionString,
                IsAutoCloseConnection = true,
            },
           db =>
           {
               //捕获日志
               db.Aop.OnLogExecuting = (sql, pars) =>
               {
               };
           });
            return db;
        }
    }
}
