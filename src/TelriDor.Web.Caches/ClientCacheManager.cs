/*
 * Sends cache-change notifications to clients through IRealTimeNotifier and builds the bundle of
 * client-visible caches for one user. Each path first looks up the cache definition and drops
 * caches that are unregistered or not marked IsWriteClient. One RealTimeNotify overload sends
 * filtered data and picks the recipient by the cache's level; the other sends only a Query event
 * for the given identity. GetData asks ICacheDefineManager for each cache with ids narrowed to the
 * cache's level, runs the same client filter, and returns data and versions keyed by cache name.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Runtime.Session;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Notifications;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.Caches
{
    public class ClientCacheManager : IClientCacheManager
    {
        /// <summary>
        /// Every notification built here carries this name.
        /// </summary>
        private const string NOTIFICATION_NAME = "telriDor.CacheUpdateNotification.Received";  

        /// <summary>
        /// Used only to resolve client filters; other services come from the static IocInstance.
        /// </summary>
        private IocManager iocManager { get; set; }
        public ClientCacheManager(IocManager ioc)
        {
            this.iocManager = ioc;
        }


        /// <summary>
        /// Null data, a null identity, an unknown cache or a cache not written to clients all
        /// return without sending.
        /// </summary>
        public void RealTimeNotify(CacheVersionNotification data)
        {
            if (data == null)
            {
                return;
            }
            var useridentity = data.UserIdentifier;
            if (useridentity == null)
            {
                return;
            }
            var cacheProvider = GetClientProvider(data.Key);
            if (cacheProvider == null)
            {
                return;
            }
            if (!cacheProvider.IsWriteClient)
            {
                return;
            }
            var client = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.Web.FrameWorks.Notifications.IRealTimeNotifier>();
            var model = new TelriDor.Web.FrameWorks.Notifications.TenantNotification();
            model.TenantId = useridentity.TenantId;
            model.NotificationName = NOTIFICATION_NAME;
            // Data passes through the cache's client filter before it is sent, as in GetData.
            var rd = ClientConvertData(cacheProvider, data.Data);
            model.Data = CreateNotificationData(data.Key, EventType.Value, rd);
            model.Severity = NotificationSeverity.Info;

            var usernotificationdata = new TelriDor.Web.FrameWorks.Notifications.UserNotification();
            usernotificationdata.TenantId = useridentity.TenantId;
            
           
            // Recipient by level: Program sets tenant and user to -1, Tenant keeps the tenant and
            // sets user to -1, and any other level targets the identity's own user.
            if (cacheProvider.Level == ServerCacheLevel.Program)
            {
                usernotificationdata.TenantId = -1;
                usernotificationdata.UserId = -1;
            }
            else if (cacheProvider.Level == ServerCacheLevel.Tenant)
            {
                usernotificationdata.UserId = -1;
            }
            else
            {
                usernotificationdata.UserId = useridentity.UserId;
            }
           
            usernotificationdata.Notification = model;
            usernotificationdata.State = UserNotificationState.Unread;

            var data1 = new List<UserNotification>();

            data1.Add(usernotificationdata);
            // Blocks until the send task finishes; a failure surfaces here as an
            // AggregateException.
            client.SendNotificationsAsync(data1.ToArray()).Wait();
        }

        /// <summary>
        /// Sends no data, only the key and the Query event type. The tenant and user come from the
        /// given identity unchanged, so the 0/0/0 identity that CacheDefineManager passes from
        /// Clear is sent with tenant 0 and user 0.
        /// </summary>
        public void RealTimeNotify(IUserIdentifier userIdentifier, string key)
        {
            if (key.IsNullOrWhiteSpace())
            {
                return;
            }
            if (userIdentifier == null)
            {
                return;
            }
          
            var cacheProvider = GetClientProvider(key);
            if (cacheProvider == null)
            {
                return;
            }
            if (!cacheProvider.IsWriteClient)
            {
                return;
            }
            var data = new NotificationData();
            data["cachekey"] = key;
            data["eventtype"] = EventType.Query.ToString();
            var client = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.Web.FrameWorks.Notifications.IRealTimeNotifier>();
            var model = new TelriDor.Web.FrameWorks.Notifications.TenantNotification();
            model.TenantId = userIdentifier.TenantId;
            model.NotificationName = NOTIFICATION_NAME;
            model.Data = CreateNotificationData(key, EventType.Query, null);
            model.Severity = NotificationSeverity.Info;

            var usernotificationdata = new TelriDor.Web.FrameWorks.Notifications.UserNotification();
            usernotificationdata.TenantId = userIdentifier.TenantId;
            usernotificationdata.Notification = model;
            usernotificationdata.UserId = userIdentifier.UserId;

            usernotificationdata.State = UserNotificationState.Unread;

            var data1 = new List<UserNotification>();

            data1.Add(usernotificationdata);
            client.SendNotificationsAsync(data1.ToArray()).Wait();
        }
        /// <summary>
        /// Written into the notification by name, as "Value" or "Query".
        /// </summary>
        enum EventType
        {

            Value,
            Query
        }
        private NotificationData CreateNotificationData(string key, EventType type, CacheDataResult data)
        {
            var datap = new NotificationData();
            datap["cachekey"] = key;
            // cachedata is added only when a result is given, and only its Data is sent, not its
            // Version.
            if (data != null)
            {
                datap["cachedata"] = data.Data;
            }
            datap["eventtype"] = type.ToString();
            return datap;

        }

        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <param name="tenantInfo"></param>
        /// <returns></returns>
        public ClentCacheResultInfo GetData(IUserContext userIdentifier)
        {
            // Default client caches; SysData is among them, but it is registered with
            // IsWriteClient false, so GetData skips it.
            var ss = new string[] { ClientCacheKeyItems.Digit.ToString()
                ,ClientCacheKeyItems.Limit.ToString()
                ,ClientCacheKeyItems.PriceTrack.ToString()
                ,ClientCacheKeyItems.UserConfig.ToString(),
                ClientCacheKeyItems.UserInfo.ToString()
                , ClientCacheKeyItems.MulStock.ToString()
                , ClientCacheKeyItems.SysData.ToString()
            };
            return GetData(userIdentifier, ss);
        }
        public ClentCacheResultInfo GetData(IUserContext tenantInfo, string[] clientCacheKey)
        {
            var cacheManager = TelriDor.Web.FrameWorks.IocInstance.Resolve<ICacheDefineManager>();
            var result = new ClentCacheResultInfo();
            System.Collections.Generic.IDictionary<string, object> ds = new System.Collections.Generic.Dictionary<string, object>();
            System.Collections.Generic.IDictionary<string, DateTime> operateTime = new System.Collections.Generic.Dictionary<string, DateTime>();
            foreach (var cacheKey in clientCacheKey)
            {
                var provider = GetClientProvider(cacheKey);
                if (provider == null)
                {
                    continue;
                }
                if (!provider.IsWriteClient)
                {
                    continue;
                }
                // Ids are narrowed by level: only User keeps the user id, and Program also zeroes
                // the company. Example: a Tenant-level cache requested for company 3, user 7 is
                // loaded with company 3 and user 0.
                var level = provider.Level;
                var userid = tenantInfo.UserId;//ServerCacheLevel.User
                if (level != ServerCacheLevel.User)
                {
                    userid = 0;
                }
                var companyid = tenantInfo.CompanyID;
                if (level == ServerCacheLevel.Program)
                {
                    companyid = 0;
                }



                var data = cacheManager.GetData(cacheKey.ToString(), tenantInfo.DBName, companyid, tenantInfo.TenantId, userid);
                data = ClientConvertData(provider, data);
                // A null Data becomes an empty HashObject, so each included key has a value.
                var item = data.Data == null ? new Galbenia.Web.Script.HashObject() : (Galbenia.Web.Script.HashObject)data.Data;

                // A cache name listed twice makes Dictionary.Add throw ArgumentException.
                ds.Add(cacheKey.ToString(), item);
                operateTime.Add(cacheKey.ToString(), data.Version);
            }
            result.Data = ds;
            result.Version = operateTime;
            return result;
        }

        private CacheDataResult ClientConvertData(CacheDataBaseData cacheProvider, CacheDataResult data)
        {
            // Without a filter type the result passes unchanged; otherwise a filter is resolved by
            // that type, used once and disposed.
            var filterProvider = cacheProvider.ClientFilterProvider;
            if (filterProvider != null)

            {
                using (var wrapper = this.iocManager.ResolveAsDisposable<IClientCacheFilter>(filterProvider))
                {
                    return wrapper.Object.Convert(data);
                }
            }
            else
            {
                return data;
            }
        }

        CacheDataBaseData GetClientProvider(string key)
        {
            // Configuration is resolved on each call; a null dictionary or unknown key gives null,
            // which callers treat as a cache not sent to clients.
            var configuration = TelriDor.Web.FrameWorks.IocInstance.Resolve<ICacheDefineConfiguration>();
            if (configuration.CacheDataProvider == null)
            {
                return null;
            }
            if (configuration.CacheDataProvider.ContainsKey(key.ToString()))
            {
                return configuration.CacheDataProvider[key.ToString()];
            }
            return null;

        }

    }
}
