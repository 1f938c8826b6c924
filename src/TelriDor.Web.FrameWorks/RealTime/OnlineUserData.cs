/*
 * One online user. It carries connection times and a bag of extra values whose names ignore case.
 * The user-type flags read from that bag and accept 1 or true.
 */
using System;
using System.Collections.Concurrent;

namespace TelriDor.Web.FrameWorks.RealTime
{
    /// <summary>
    /// 在线用户 (IOnlineUserManagerExtenstions.SessionToOnlineUser)
    /// </summary>
    public class OnlineUser : UserIdentifier, IOnlineUser
    {
        /// <summary>
        /// Keys ignore case, so "iserp" and "IsErp" refer to the same value.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> items = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public OnlineUser(long companyID, int tenantId, int userId, string sessionID)
            : base(companyID, tenantId, userId)
        {
            SessionID = sessionID;
            // A new user starts with its last activity equal to its connect time.
            LastActive = DateTime.Now;
            ConnectTime = LastActive;
        }

        public string SessionID { get; private set; }

        /// <summary>
        /// Settable, because the manager refreshes it on every connection and the expiry sweep
        /// compares it against a cutoff.
        /// </summary>
        public DateTime LastActive { get; set; }

        /// <summary>
        /// 附加信息 IsErp 为 1(或 true)时是 ERP 用户
        /// </summary>
        public bool IsErp => IsSet("IsErp");

        /// <summary>
        /// 附加信息 IsApp 为 1(或 true)时是 APP 用户
        /// </summary>
        public bool IsApp => IsSet("IsApp");

        public bool IsSys => IsSet("IsSys");

        public DateTime ConnectTime { get; private set; }

        public object this[string key]
        {
            get => items.TryGetValue(key, out var value) ? value : null;
            set => items[key] = value;
        }

        /// <summary>
        /// Wraps the same dictionary, so changes made through Properties are visible through the
        /// indexer too.
        /// </summary>
        public global::Galbenia.Web.Script.IHashObject Properties => new global::Galbenia.Web.Script.HashObject(items);

        /// <summary>
        /// Stores the flags as 1 or 0, which is the form IsSet reads as true or false.
        /// </summary>
        public void UpdateUserType(bool isErp, bool isApp, bool isMiniProgram, bool isPos)
        {
            this["IsErp"] = isErp ? 1 : 0;
            this["IsApp"] = isApp ? 1 : 0;
            this["IsMiniProgram"] = isMiniProgram ? 1 : 0;
            this["IsPos"] = isPos ? 1 : 0;
        }

        private bool IsSet(string key)
        {
            var value = this[key];
            // A bool is taken as it is; any other value is true only when it converts to 1. For
            // example, 1 gives true, while 0 and a missing value give false.
            return value is bool flag ? flag : value != null && Convert.ToInt32(value) == 1;
        }
    }
}
