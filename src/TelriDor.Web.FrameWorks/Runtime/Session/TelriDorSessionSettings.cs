/*
 * Holds the session key names and an admin ID, each read from application settings through
 * AppSettings with a literal fallback argument. As static readonly fields, they are evaluated
 * once, on first use of the class, so later changes to the settings are not seen until the
 * application restarts. TelriDorSession reads TenantId and UserId under SessionTenantIdKey and
 * SessionUserKey, so whatever writes the session must use the same names.
 */
using Galbenia.Configuration;

namespace TelriDor.Web.FrameWorks.Runtime.Session
{
    public static class TelriDorSessionSettings
    {
        /// <summary>
        /// 管理员ID
        /// </summary>
        public static readonly int SessionAdminID = AppSettings.GetInt("TelriDor.Session.AdminID", 2);
        /// <summary>
        /// 用户信息
        /// </summary>
        public static readonly string SessionUserInfo = AppSettings.GetString("TelriDor.Session.UserInfo", "userinfo");
        /// <summary>
        /// 用户ID
        /// </summary>
        public static readonly string SessionUserKey = AppSettings.GetString("TelriDor.Session.UserID", "userid");
        //租户ID
        public static readonly string SessionTenantIdKey = AppSettings.GetString("TelriDor.Session.TenantID", "tenantid");
        /// <summary>
        /// 租户数据库
        /// </summary>
        public static readonly string SessionDBNameKey = AppSettings.GetString("TelriDor.Session.DBName", "dbname");
        //连接串（联合租户使用）
        public static readonly string SessionConnectionKey = AppSettings.GetString("LogModule.ConnectionStringSessionVar", "connectionString");
        /// <summary>
        /// OP管理
        /// </summary>
        public static readonly string SessionOpManageKey = AppSettings.GetString("TelriDor.Session.OpManage", "isop");
    }
}
