using System;
using System.Collections.Concurrent;

namespace TelriDor.Web.FrameWorks.RealTime
{
    /// <summary>
    /// 在线用户 (IOnlineUserManagerExtenstions.SessionToOnlineUser)
    /// </summary>
    public class OnlineUser : UserIdentifier, IOnlineUser
    {
        private readonly ConcurrentDictionary<string, object> items = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public OnlineUser(long companyID, int tenantId, int userId, string sessionID)
            : base(companyID, tenantId, userId)
        {
            SessionID = sessionID;
        }

        public string SessionID { get; private set; }

        public object this[string key]
        {
            get => items.TryGetValue(key, out var value) ? value : null;
            set => items[key] = value;
        }
    }
}
