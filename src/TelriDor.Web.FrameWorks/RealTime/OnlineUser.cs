/*
 * Declares event arguments that carry a concurrent map of online tenants keyed by int, and a user
 * identifier extended with a session ID and a last-active time.
 */
using System;
using System.Collections.Concurrent;

namespace TelriDor.Web.FrameWorks.RealTime
{
    #region 定义

    public class OnlineUserManagerInitEventArgs : EventArgs
    {
        public ConcurrentDictionary<int, IOnlineTenant> OnlineTenant { get; set; }
    }

    public class SessionOnlineActive : UserIdentifier
    {
        /// <summary>
        /// Defaults to DateTime.MinValue; among the constructors, only the two-argument one sets
        /// it, and otherwise only the setter changes it.
        /// </summary>
        public DateTime LastActive { get; set; }= DateTime.MinValue;
        public SessionOnlineActive()
        {

        }
        public SessionOnlineActive(string userInfo) :
            base(userInfo)
        {

        }
        public SessionOnlineActive(string userInfo, DateTime lastActive) :
            base(userInfo)
        {
            LastActive = lastActive;
        }

        public string SessionId { get; set; }
        #endregion

    }
}
