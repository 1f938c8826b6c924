/*
 * Lazily creates one SqlSugarScope for the master database and shares it through a static field,
 * so every instance of this helper returns the same object. The getter checks the connection
 * string on each access, and while that string stays non-blank the scope is built only once, under
 * a lock.
 */
using SqlSugar;
using System;

namespace TelriDor.DbConnection.SqlSugars
{
    /// <summary>
    /// SqlSugar初始化对象工具类
    /// </summary>
    public class SqlSugarDbHelper
    {
        private static SqlSugarScope masterDB = null;
        private static object lockObject = new object();
        public SqlSugarDbHelper()
        {

        }

        /// <summary>
        /// 主库 读写
        /// </summary>
        public SqlSugarScope MasterDB
        {
            get
            {
                // A blank connection string clears the cached scope and throws, so the next access
                // with a valid string builds a new scope.
                if (string.IsNullOrWhiteSpace(ConnectionUtils.GetFxMasterDBConnection()))
                {
                    masterDB = null;
                    throw new ArgumentNullException("dbConnection", "数据库连接参数不能为空");
                }
                else if (masterDB == null)
                {
                    lock (lockObject)
                    {
                        // Checked again inside the lock so that two threads which both saw null
                        // create only one scope.
                        if (masterDB == null)
                        {
                            masterDB = new SqlSugarScope(new SqlSugar.ConnectionConfig
                            {
                                ConnectionString = ConnectionUtils.GetFxMasterDBConnection(),
                                DbType = SqlSugar.DbType.SqlServer,
                                IsAutoCloseConnection = true,
                            },
                            db =>
                            {
                                db.Aop.OnLogExecuting = (sql, pars) => //SQL执行前事件
                                {
                                };
                            });
                        }
                    }
                }
                return masterDB;
            }
        }
    }
}
