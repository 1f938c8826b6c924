/*
 * Exposes the logged-in user's details from ASP.NET session state. GetSession reads the
 * LoginUserInfo stored under TelriDorSessionSettings.SessionUserInfo, and every property, the
 * name, the admin check and ToSessionUser read through it. Because of that, each access fetches
 * from the session again. With no HTTP context, no session or no stored value, a fresh
 * LoginUserInfo().Init() is returned, and the same happens after a logged exception.
 */
using TelriDor.Web.FrameWorks;
using Galbenia;
using System;
using TelriDor.DbConnection;
using System.Web;
using JalviTec.ORM;
using TelriDor.Runtime.Session;

namespace TelriDor.Web
{
    public class TelriDorSession : ITelriDorSession, IUserContext
    {
        const int DefaultSID = 2;

        #region private method

        /// <summary>
        /// Gives default(T) when there is no context or session or the key is absent; otherwise
        /// Convert.ChangeType converts the stored value and throws if it cannot.
        /// </summary>
        private T getSessionValue<T>(string sessionKey)
        {
            if (HttpContext.Current == null || HttpContext.Current.Session == null)
            {
                return default(T);
            }
            if (HttpContext.Current.Session[sessionKey] != null)
            {
                return (T)Convert.ChangeType(HttpContext.Current.Session[sessionKey], typeof(T));
            }
            return default(T);
        }

        #endregion

        #region ITelriDorSession

        public int SID
        {
            get
            {
                return GetSession().SID;
            }
        }

        public string DBName
        {
            get
            {
                return GetSession().DataBase;
            }
        }

        public int TenantId
        {
            get
            {
                return GetSession().AccountID;
            }
        }

        public int UserId
        {
            get
            {
                return GetSession().UserID;
            }
        }

        public long CompanyID
        {
            get
            {
                return GetSession().CompanyID;
            }
        }

        /// <summary>
        /// 获取Session连接字符串
        /// </summary>
        /// <returns></returns>
        public string GetSessionConnectionString()
        {
            return GetSession().ConnectionString;
        }

        /// <summary>
        /// Returns an empty string outside a request or session rather than throwing.
        /// </summary>
        public string SessionID()
        {
            if (HttpContext.Current == null || HttpContext.Current.Session == null)
            {
                return string.Empty;
            }
            return HttpContext.Current.Session.SessionID;
        }

        public string UserName()
        {
            return GetSession().FullName;
        }
        /// <summary>
        /// 当前登录用户是否是开发者
        /// </summary>
        /// <returns></returns>
        public bool IsAdmin()
        {
            // Only an IsSys of exactly 1 counts; any other value gives false.
            return GetSession().IsSys == 1;
        }

        public ISeseionEntity GetSession()
        {
            try
            {
                if (HttpContext.Current == null || HttpContext.Current.Session == null)
                {
                    return new LoginUserInfo().Init();
                }
                // The "as" cast gives null, not the Init fallback, when the stored object is not a
                // LoginUserInfo.
                if (HttpContext.Current.Session[TelriDorSessionSettings.SessionUserInfo] != null)
                {
                    return HttpContext.Current.Session[TelriDorSessionSettings.SessionUserInfo] as LoginUserInfo;
                }
            }
            catch (Exception ex)
            {
                // The logger may not resolve, so logging is skipped on null and control falls
                // through to the fallback instance.
                var logger = Galbenia.Web.App.ResolveDefault<ILogger>();
                logger?.Error("获取session时异常", ex);
            }

            return new LoginUserInfo().Init();
        }
        #endregion



        public IUserContext ToSessionUser()
        {
            var seseionEntity = GetSession();

            // Passes the database, company, account and user values in that order.
            return new UserContext(seseionEntity.DataBase, seseionEntity.CompanyID, seseionEntity.AccountID, seseionEntity.UserID);
        }
    }
}
