/*
 * Static accessors for the logged-in user. Each one resolves ISessionProvider from the container
 * and asks it for the user again on every read, so two properties read in a row come from separate
 * calls.
 */
using Ac.Core.Session;
using Ac.Model.System;

namespace System
{
    public sealed class LoginUserInfo
    {
        /// <summary>
        /// 获取当前登录用户
        /// </summary>
        /// <returns></returns>
        public static LoginUserModel GetUserInfo()
        {
            var user = IocManager.Resolve<ISessionProvider>().GetLoginUserInfo();
            // A missing user or a non-positive UserID is replaced by a fresh model, so callers get
            // an object rather than null.
            if (user == null || user.UserID <= 0)
                return new LoginUserModel();
            return user;
        }

        /// <summary>
        /// 获取当前是否登录
        /// </summary>
        public static bool IsLogin { get { return user.UserID > 0; } }

        private static LoginUserModel user
        {
            get
            {
                return GetUserInfo();
            }
        }
        /// <summary>
        /// 当前登录用户ID
        /// </summary>
        public static int UserID { get { return user.UserID; } }
        /// <summary>
        /// 当前登录用户姓名
        /// </summary>
        public static string FullName { get { return user.FullName; } }
        /// <summary>
        /// 当前登录用户账套
        /// </summary>
        public static long AccountID { get { return user.AccountID; } }
        /// <summary>
        /// 当前登录公司
        /// </summary>
        public static int Sid
        {
            get
            {
                // A non-positive SID falls back to 2, so this value is never zero or negative.
                if (user.SID <= 0)
                    return 2;
                return user.SID;
            }
        }

    }
}
