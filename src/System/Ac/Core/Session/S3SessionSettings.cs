namespace Ac.Core.Session
{
    /// <summary>
    /// 登录后写入会话的键
    /// </summary>
    public static class S3SessionSettings
    {
        /// <summary>
        /// 账套(租户)ID
        /// </summary>
        public const string SessionTenantIdKey = "AcSessionTenantId";
        /// <summary>
        /// 用户ID，也是登录页判断是否登录的键
        /// </summary>
        public const string SessionUserKey = "AcSessionUserId";
        /// <summary>
        /// 账套数据库连接字符串
        /// </summary>
        public const string SessionConnectionKey = "AcSessionConnection";
        /// <summary>
        /// 登录用户信息 LoginUserModel
        /// </summary>
        public const string SessionUserInfo = "AcSessionUserInfo";
    }
}
