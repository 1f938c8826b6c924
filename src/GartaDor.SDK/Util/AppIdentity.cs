using Galbenia.Web.Script;

namespace GartaDor.SDK.Util
{
    /// <summary>
    /// 本机与数据库的标识：授权绑定在这些标识上
    /// </summary>
    internal static class AppIdentity
    {
        /// <summary>
        /// 本机硬件标识
        /// </summary>
        internal static string GetUUID()
        {
            return AppUtils.GetHardWareInfoHash();
        }

        /// <summary>
        /// 本机标识与主数据库名
        /// </summary>
        internal static string GetUUID(string masterDBName)
        {
            return string.Format("{0}_{1}", GetUUID(), (masterDBName ?? "").Trim().ToLower());
        }

        internal static string Get(string masterDBName)
        {
            return GetUUID(masterDBName);
        }

        /// <summary>
        /// Database identity: in SaaS mode the master database's own, since one server serves several
        /// tenants; otherwise the server's (its master database).
        /// </summary>
        internal static string GetDBGuid(bool isSaaS)
        {
            using (var db = ConnectionHelper.CreateMaster(false))
            {
                db.AddParameter("@isSaaS", isSaaS ? 1 : 0);
                IHashObject row = db.SelectFirstRow("SELECT CONVERT(NVARCHAR(50), service_broker_guid) AS dbguid FROM sys.databases WHERE name = (CASE WHEN @isSaaS = 1 THEN DB_NAME() ELSE 'master' END)");
                return row == null ? "" : row.GetValue<string>("dbguid", "");
            }
        }
    }
}
