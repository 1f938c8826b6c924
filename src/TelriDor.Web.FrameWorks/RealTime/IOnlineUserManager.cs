using System.Collections.Generic;

namespace TelriDor.Web.FrameWorks.RealTime
{
    /// <summary>
    /// 在线用户管理: 按公司、站点、用户记录在线用户, 统计 ERP 在线用户数, 记录被强制下线的用户
    /// </summary>
    public interface IOnlineUserManager
    {
        IOnlineUser GetUser(long companyID, int tenantId, int userId);

        /// <summary>
        /// 记录用户最近连接时间
        /// </summary>
        void UpdateConnectionTime(long companyID, int tenantId, int userId);

        /// <summary>
        /// 加入或更新租户及其在线用户, 返回该租户
        /// </summary>
        IOnlineTenant AddOrUpdateTenantAndUser(long companyID, int tenantId, IOnlineUser onlineUser);

        /// <summary>
        /// 加入或更新租户(同时设置激活状态)及其在线用户
        /// </summary>
        IOnlineTenant AddOrUpdateTenantAndUser(long companyID, int tenantId, bool isActive, IOnlineUser onlineUser);

        /// <summary>
        /// 设置在线租户的激活状态
        /// </summary>
        void UpdateTenant(int tenantId, bool isActive);

        void Remove(long companyID, int tenantId, int userId);

        /// <summary>
        /// 去除超过过期时间没有连接的用户
        /// </summary>
        void ClearAllExpiringUser();

        IOnlineTenant GetTenant(int tenantId);

        IList<IOnlineTenant> GetAllTenant();

        IList<IOnlineTenant> GetAllTenant(long companyID);

        int GetAllUserCount();

        /// <summary>
        /// 激活租户的 ERP 在线用户数
        /// </summary>
        int GetERPUserCount();

        int GetERPUserCount(long companyID);

        /// <summary>
        /// 公司在用(激活)账套的 APP 在线用户数
        /// </summary>
        int GetAppUserCount(long companyID);

        /// <summary>
        /// 公司的 ERP 在线用户; onlyActive 时只取激活租户的
        /// </summary>
        IList<IOnlineUser> GetAllErpUser(long companyID, bool onlyActive);

        /// <summary>
        /// 强制用户下线: 去除在线记录并记下操作时间; 用户不在线时为 false
        /// </summary>
        bool AddDownOnline(long companyID, int tenantId, int userId, out string operateTime);

        /// <summary>
        /// 用户是否被强制下线, 及其操作时间
        /// </summary>
        bool GetDownOnlineUser(long companyID, int tenantId, int userId, out string operateTime);

        void DeleteDownOnlineUser(long companyID, int tenantId, int userId);
    }
}
