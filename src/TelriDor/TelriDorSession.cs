/*
 * Reads the current user's database, tenant, company and login details from the ASP.NET session of
 * the current HTTP request. Most members go through GetSessionValue, which returns a default when
 * there is no request, no session or no stored value, or when the read throws. Nothing is cached,
 * so each access reads the session again.
 */
using System;
using System.Web;
using TelriDor.Runtime.Session;

namespace TelriDor
{
    public class TelriDorSession : ITelriDorSession, ITenantDBIdentifier, IUserIdentifier, ITenantIdentifier
    {
        /// <summary>
        /// Until a real logger is assigned, errors caught in GetSessionValue are discarded.
        /// </summary>
        public ILogger Logger { get; set; } = NullLogger.Instance;

        public TelriDorSession()
        {

        }

        private T GetSessionValue<T>(string key, T defaultValue)
        {
            try
            {
                if (System.Web.HttpContext.Current == null || System.Web.HttpContext.Current.Session == null)
                {
                    return defaultValue;
                }

                object obj = System.Web.HttpContext.Current.Session[key];
                if (obj == null)
                {
                    return defaultValue;
                }

                // If the stored object is not a T, the cast throws; the catch below logs it and
                // returns the default.
                return (T)obj;
            }
            catch(Exception e)
            {
                Logger.Error(e);
                return defaultValue;
            }
        }
        public string DBName => GetSessionValue<string>(TelriDorSessionSettings.SessionDBNameKey, "");

        public int TenantId => GetSessionValue<int>(TelriDorSessionSettings.SessionTenantIdKey, 0);

        public int UserId => GetSessionValue<int>(TelriDorSessionSettings.SessionUserKey, 0);

        public string GetSessionConnectionString()
        {
            // Reads the same key as DBName, so this returns the database name, not a full
            // connection string.
            return GetSessionValue<string>(TelriDorSessionSettings.SessionDBNameKey, "");
        }

        /// <summary>
        /// 公司ID
        /// </summary>
        public long CompanyID => GetSessionValue<long>(TelriDorSessionSettings.SessionCompanyIDKey, 0);

        /// <summary>
        /// 登录Session信息(TelriDorSessionSettings.SessionUserInfo)
        /// </summary>
        public ISeseionEntity GetSession()
        {
            return GetSessionValue<ISeseionEntity>(TelriDorSessionSettings.SessionUserInfo, null);
        }

        /// <summary>
        /// Gives 0 when no login info is stored.
        /// </summary>
        public int SID => GetSession()?.SID ?? 0;

        public string UserName()
        {
            return GetSession()?.FullName ?? string.Empty;
        }

        public bool IsAdmin()
        {
            return UserId == TelriDorSessionSettings.SessionAdminID;
        }

        public IUserContext ToSessionUser()
        {
            // Each argument is a separate session read.
            return new UserContext(DBName, CompanyID, TenantId, UserId);
        }

        public string SessionID()
        {
            if (System.Web.HttpContext.Current == null || System.Web.HttpContext.Current.Session == null)
            {
                return string.Empty;
            }
            return System.Web.HttpContext.Current.Session.SessionID;
        }
    }
}
