namespace TelriDor.Web.FrameWorks.RealTime
{
    /// <summary>
    /// 在线用户管理
    /// </summary>
    public interface IOnlineUserManager
    {
        /// <summary>
        /// 记录用户最近连接时间
        /// </summary>
        void UpdateConnectionTime(long companyID, int tenantId, int userId);

        /// <summary>
        /// 加入或更新租户及其在线用户, 返回该租户
        /// </summary>
        IOnlineTenant AddOrUpdateTenantAndUser(long companyID, int tenantId, IOnlineUser onlineUser);
    }
}
