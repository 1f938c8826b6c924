/*
 * Thin wrappers over ConnectionUtils that locate the master database holding the licence data.
 * CreateMaster builds a new DbHelper on that connection string on every call, with SQL logging as
 * requested.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;

namespace GartaDor.SDK.Util
{
    /// <summary>
    /// 授权数据所在的主数据库连接（取自程序的连接配置）
    /// </summary>
    internal static class ConnectionHelper
    {
        internal static ConnectionEntity GetConnectionEntity()
        {
            return ConnectionUtils.GetConfigCacheEntity();
        }

        internal static string GetConnection()
        {
            return ConnectionUtils.GetFxMasterDBConnection();
        }

        internal static DbHelper CreateMaster(bool isLoggingSql)
        {
            return new DbHelper(GetConnection(), true, isLoggingSql);
        }
    }
}
