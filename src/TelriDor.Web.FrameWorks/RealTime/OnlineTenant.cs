/*
 * One online tenant: its online users, keyed by user id, and whether the tenant is active.
 * OnlineUserManager adds and removes users directly through the dictionary.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.FrameWorks.RealTime
{
    /// <summary>
    /// 在线租户: 其在线用户按用户ID存放
    /// </summary>
    public class OnlineTenant : TenantIdentifier, IOnlineTenant
    {
        /// <summary>
        /// Internal so the manager can add and remove users directly. It is concurrent because
        /// requests and the expiry sweep touch it at the same time.
        /// </summary>
        internal readonly ConcurrentDictionary<int, IOnlineUser> Users = new ConcurrentDictionary<int, IOnlineUser>();

        public OnlineTenant(long companyID, int tenantId, bool isActive)
            : base(companyID, tenantId)
        {
            IsActive = isActive;
        }

        public bool IsActive { get; private set; }

        /// <summary>
        /// Returns the same tenant so the call can be chained after an add.
        /// </summary>
        public IOnlineTenant UpdateState(bool isActive)
        {
            IsActive = isActive;
            return this;
        }

        /// <summary>
        /// Returns null when the user is not online, and does not throw.
        /// </summary>
        public IOnlineUser GetUser(int userId)
        {
            return Users.TryGetValue(userId, out var user) ? user : null;
        }

        public IList<IOnlineUser> GetAllUser()
        {
            // Copies the users into a new list, so callers can go through it while users are added
            // or removed.
            return Users.Values.ToList();
        }

        public int GetUserCount()
        {
            return Users.Count;
        }
    }
}
