using System.Collections.Generic;

namespace TelriDor.Web.FrameWorks.RealTime
{
    /// <summary>
    /// 在线租户(站点)及其在线用户
    /// </summary>
    public interface IOnlineTenant : global::TelriDor.ITenantIdentifier
    {
        /// <summary>
        /// 租户是否激活
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// 设置租户激活状态
        /// </summary>
        IOnlineTenant UpdateState(bool isActive);

        IOnlineUser GetUser(int userId);

        IList<IOnlineUser> GetAllUser();

        /// <summary>
        /// 在线用户数
        /// </summary>
        int GetUserCount();
    }
}
