/*
 * Returns the logged-in user by reading the stored session value through SessionTools.
 */
using Ac.Model.System;

namespace Ac.Core.Session
{
    /// <summary>
    /// 商流(S3)版：登录时把用户信息写入会话键 S3SessionSettings.SessionUserInfo，从那里读出
    /// </summary>
    public class S3SessionProvider : ISessionProvider
    {
        public virtual LoginUserModel GetLoginUserInfo()
        {
            // Gives null when there is no request, no session, or no stored value.
            return SessionTools.GetValue<LoginUserModel>(S3SessionSettings.SessionUserInfo);
        }
    }
}
