using Ac.Model.System;

namespace Ac.Core.Session
{
    /// <summary>
    /// 当前登录用户的来源，按系统类型注册
    /// </summary>
    public interface ISessionProvider
    {
        /// <summary>
        /// 获取当前登录用户，未登录时为 null
        /// </summary>
        LoginUserModel GetLoginUserInfo();
    }
}
