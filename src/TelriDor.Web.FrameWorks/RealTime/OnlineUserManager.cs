/*
 * Keeps in memory which tenants and users are online in this process. Tenants are stored by tenant
 * id, and every lookup also checks the company id. Users older than the expiry are dropped by
 * ClearAllExpiringUser. Forced logouts remove the user and record the time in a separate table,
 * which stays until DeleteDownOnlineUser removes the entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Configuration;
using Galbenia.Dependency;

namespace TelriDor.Web.FrameWorks.RealTime
{
    /// <summary>
    /// 在线用户管理(进程内): 租户按站点ID存放; 超过 TelriDor.OnlineUser.ExpireMinutes(默认20)分钟没有连接的用户过期;
    /// 强制下线的用户记在下线表中, 直到 DeleteDownOnlineUser
    /// </summary>
    public class OnlineUserManager : IOnlineUserManager, ISingletonDependency
    {
        /// <summary>
        /// Read once per process, so changing the setting only takes effect after a restart.
        /// </summary>
        private static readonly int expireMinutes = AppSettings.GetInt("TelriDor.OnlineUser.ExpireMinutes", 20);

        /// <summary>
        /// Keyed only by tenant id; FindTenant rejects a tenant stored under a different company.
        /// </summary>
        private readonly ConcurrentDictionary<int, OnlineTenant> tenants = new ConcurrentDictionary<int, OnlineTenant>();

        /// <summary>
        /// Maps a user key to the time of that user's forced logout.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> downOnlineUsers = new ConcurrentDictionary<string, string>();

        private static string UserKey(long companyID, int tenantId, int userId)
        {
            // Example: company 5, tenant 12, user 34 gives the key "5_12_34".
            return string.Join("_", companyID, tenantId, userId);
        }

        private OnlineTenant FindTenant(long companyID, int tenantId)
        {
            // Returns null when the tenant is missing or belongs to another company.
            return tenants.TryGetValue(tenantId, out var tenant) && tenant.CompanyID == companyID ? tenant : null;
        }

        public IOnlineUser GetUser(long companyID, int tenantId, int userId)
        {
            return FindTenant(companyID, tenantId)?.GetUser(userId);
        }

        public void UpdateConnectionTime(long companyID, int tenantId, int userId)
        {
            // Unknown or offline users are ignored.
            var user = GetUser(companyID, tenantId, userId);
            if (user != null)
            {
                user.LastActive = DateTime.Now;
            }
        }

        public IOnlineTenant AddOrUpdateTenantAndUser(long companyID, int tenantId, IOnlineUser onlineUser)
        {
            // A new tenant starts inactive. The company id is used only when the tenant is
            // created; an existing tenant keeps its own company.
            var tenant = tenants.GetOrAdd(tenantId, id => new OnlineTenant(companyID, id, false));
            if (onlineUser != null)
            {
                onlineUser.LastActive = DateTime.Now;
                // Replaces any earlier entry for the same user id, and marks the user active now.
                tenant.Users[onlineUser.UserId] = onlineUser;
            }
            return tenant;
        }

        public IOnlineTenant AddOrUpdateTenantAndUser(long companyID, int tenantId, bool isActive, IOnlineUser onlineUser)
        {
            // Adds or updates the tenant first, then sets its state, so a tenant created here
            // still ends up with the requested state.
            return AddOrUpdateTenantAndUser(companyID, tenantId, onlineUser).UpdateState(isActive);
        }

        public void UpdateTenant(int tenantId, bool isActive)
        {
            // An unknown tenant is ignored, not created.
            if (tenants.TryGetValue(tenantId, out var tenant))
            {
                tenant.UpdateState(isActive);
            }
        }

        public void Remove(long companyID, int tenantId, int userId)
        {
            FindTenant(companyID, tenantId)?.Users.TryRemove(userId, out _);
        }

        public void ClearAllExpiringUser()
        {
            // Example: with 20 minutes and the time now 10:30, the cutoff is 10:10, so a user last
            // active at 10:09 is removed.
            var expired = DateTime.Now.AddMinutes(-expireMinutes);
            foreach (var tenant in tenants.Values)
            {
                // Goes through a copy of the users, so removing them inside the loop is allowed.
                // Tenants themselves are never removed here.
                foreach (var user in tenant.GetAllUser().Where(u => u.LastActive < expired))
                {
                    tenant.Users.TryRemove(user.UserId, out _);
                }
            }
        }

        public IOnlineTenant GetTenant(int tenantId)
        {
            return tenants.TryGetValue(tenantId, out var tenant) ? tenant : null;
        }

        public IList<IOnlineTenant> GetAllTenant()
        {
            return tenants.Values.Cast<IOnlineTenant>().ToList();
        }

        public IList<IOnlineTenant> GetAllTenant(long companyID)
        {
            return tenants.Values.Where(t => t.CompanyID == companyID).Cast<IOnlineTenant>().ToList();
        }

        public int GetAllUserCount()
        {
            // Counts users in every tenant, active or not.
            return tenants.Values.Sum(t => t.Users.Count);
        }

        public int GetERPUserCount()
        {
            // Counts ERP users only in active tenants.
            return tenants.Values.Where(t => t.IsActive).Sum(t => t.GetAllUser().Count(u => u.IsErp));
        }

        public int GetERPUserCount(long companyID)
        {
            return tenants.Values.Where(t => t.IsActive && t.CompanyID == companyID).Sum(t => t.GetAllUser().Count(u => u.IsErp));
        }

        public int GetAppUserCount(long companyID)
        {
            return tenants.Values.Where(t => t.IsActive && t.CompanyID == companyID).Sum(t => t.GetAllUser().Count(u => u.IsApp));
        }

        public IList<IOnlineUser> GetAllErpUser(long companyID, bool onlyActive)
        {
            // With onlyActive false, users of inactive tenants are included too.
            return tenants.Values.Where(t => t.CompanyID == companyID && (!onlyActive || t.IsActive))
                .SelectMany(t => t.GetAllUser()).Where(u => u.IsErp).ToList();
        }

        public bool AddDownOnline(long companyID, int tenantId, int userId, out string operateTime)
        {
            // The time is set even when the call fails, because an out parameter must be assigned.
            operateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var tenant = FindTenant(companyID, tenantId);
            // Records a logout only for a user who was actually online and was removed here.
            if (tenant == null || !tenant.Users.TryRemove(userId, out _))
            {
                return false;
            }
            // A repeated logout of the same user overwrites the earlier time.
            downOnlineUsers[UserKey(companyID, tenantId, userId)] = operateTime;
            return true;
        }

        public bool GetDownOnlineUser(long companyID, int tenantId, int userId, out string operateTime)
        {
            return downOnlineUsers.TryGetValue(UserKey(companyID, tenantId, userId), out operateTime);
        }

        public void DeleteDownOnlineUser(long companyID, int tenantId, int userId)
        {
            // Nothing happens when there is no record for this user.
            downOnlineUsers.TryRemove(UserKey(companyID, tenantId, userId), out _);
        }
    }
}
