using Galbenia.Configuration;

namespace TelriDor
{
    /// <summary>
    /// TelriDor会话默认设置
    /// </summary>
    public static class TelriDorSessionSettings
    {
        /// <summary>
        /// 管理员
        /// </summary>
        public static readonly int SessionAdminID = AppSettings.GetInt("TelriDor.Session.AdminID", 2);

        /// <summary>
        /// 用户ID对应的key
        /// </summary>
        public static readonly string SessionUserKey = AppSettings.GetString("TelriDor.Session.UserID", "userid");

        /// <summary>
        /// 用户数据
        /// </summary>
        public static readonly string SessionUserInfo = AppSettings.GetString("TelriDor.Session.UserInfo", "userinfo");

        /// <summary>
        /// 站点ID对应的key
        /// </summary>
        public static readonly string SessionTenantIdKey = AppSettings.GetString("TelriDor.Session.TenantID", "tenantid");

        /// <summary>
        /// 站点数据库名称
        /// </summary>
        public static readonly string SessionDBNameKey = AppSettings.GetString("TelriDor.Session.DBName", "dbname");

        /// <summary>
        /// 运维后台管理登录
        /// </summary>
        public static readonly string SessionOpManageKey = AppSettings.GetString("TelriDor.Session.OpManage", "isop");

        /// <summary>
        /// 客户信息
        /// </summary>
        public static readonly string SessionCompanyIDKey = AppSettings.GetString("TelriDor.Session.SessionCustomerKey", "CompanyID");
    }
}
