
/*
 * Reads the current tenant and user IDs from the ASP.NET session state of the current HTTP
 * request. It looks them up under keys from TelriDorSessionSettings. Both properties go through
 * one generic helper, which returns 0 when there is no request, no session or no stored value, or
 * when the read throws.
 */
using System;
using System.Web;

namespace TelriDor.Web.FrameWorks.Runtime.Session
{
    /// <summary>
    /// Implements <see cref="ITelriDorSession"/> to get session informations from HttpContext.
    /// </summary>
    public class TelriDorSession : ITelriDorSession
    {
        public ILogger Logger { get; set; }

        public TelriDorSession()
        {
            // Set here so that Logger is not null when the catch block in GetSessionValue calls
            // Logger.Error; the public setter lets callers replace it.
            Logger = new NullLogger();
        }

        #region Private methods
        /// <summary>
        /// 从Session中获取对应的object
        /// </summary>
        private T GetSessionValue<T>(string key, T defaultValue)
        {
            try
            {
                if (HttpContext.Current == null || HttpContext.Current.Session == null)
                {
                    return defaultValue;
                }
                var sessionValue = HttpContext.Current.Session[key];
                if (sessionValue == null)
                {
                    return defaultValue;
                }
                // This is an unboxing cast, so a value stored as another type, such as a string
                // "5" or a long, throws InvalidCastException, and the catch then returns
                // defaultValue.
                return (T)sessionValue;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return defaultValue;
            }
        }
        #endregion
        /// <summary>
        /// 租户ID
        /// </summary>
        public int TenantId
        {
            // 0 means no current tenant, per ITelriDorSession.
            get { return GetSessionValue<int>(TelriDorSessionSettings.SessionTenantIdKey, 0); }
        }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserId
        {
            get { return GetSessionValue<int>(TelriDorSessionSettings.SessionUserKey, 0); }
        }
    }
}
