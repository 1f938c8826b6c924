/*
 * Tracks, per cache and per tenant or user scope, when each server cache last changed, and tells a
 * browser session which client caches it must reload. AddOrUpdateVersion, UpdateStartsWithName,
 * Remove and Clear edit an in-memory map keyed name_tenant_user. AddOrUpdateVersion and
 * UpdateStartsWithName also move the shared lastTime marker. GetClientChangeItems compares that
 * map with the dates it stored in the session on the previous call, returns the names whose dates
 * differ, then overwrites the stored copy. The session also keeps the marker value it saw, so a
 * session already in step skips the comparison.
 */
using Galbenia.Web.Script;
using TelriDor.Runtime.Session;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Web.SessionState;

namespace TelriDor.Web.Caches.ClientCaches
{
    public class UserClientCacheVersionManager : IUserClientCacheVersionManager
    {
        //存储各个缓存有没有被更改的Session
        const string updateTimeSessionKey = "__userclientCacheUpdateTime";
        //存储本次更新Session的时间
        const string sessionLastTimeKey = "__lastUpdateCacheTime";
        private readonly ICacheDefineConfiguration defineConfiguration;
        //存储各个缓存最后更改的实践
        private readonly ConcurrentDictionary<string, DateTime> _cacheVersions;
        /// <summary>
        /// Time of the latest version change recorded here, null at start and after Clear; a
        /// session whose stored marker equals it gets an empty result.
        /// </summary>
        private DateTime? lastTime;

        public UserClientCacheVersionManager(ICacheDefineConfiguration config)
        {
            defineConfiguration = config;
            _cacheVersions = new ConcurrentDictionary<string, DateTime>();
        }
        private string toName(string clientName, int tenantID, int userID)
        {
            return $@"{clientName}_{tenantID}_{userID}";
        }
        public void AddOrUpdateVersion(string cacheName, IUserIdentifier useridentifier, DateTime lastDateTime)
        {
            if (defineConfiguration == null)
            {
                return;
            }
            CacheDataBaseData cacheData;
            if (!defineConfiguration.CacheDataProvider.TryGetValue(cacheName, out cacheData))
            {
                return;
            }

            lastTime = lastDateTime;
            // Program-level caches ignore the identity, user-level caches use tenant and user, and
            // any other level uses the tenant only; a null identifier gives 0 and 0.
            int tenantId = 0, userId = 0;
            if (useridentifier != null)
            {
                if (cacheData.Level != ServerCacheLevel.Program)
                {
                    tenantId = useridentifier.TenantId;
                }
                if (cacheData.Level == ServerCacheLevel.User)
                {
                    userId = useridentifier.UserId;
                }
            }
            var name = cacheData.CacheKey;

            _cacheVersions.AddOrUpdate(toName(name, tenantId, userId), lastDateTime,
                                (updateKey, updateValue) => lastDateTime);

        }

        private DateTime? getValue(string key)
        {
            DateTime value;
            if (_cacheVersions.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }


        private IHashObject getSessionValue(HttpSessionState session)
        {
            if (session == null)
            {
                return new HashObject();
            }
            return session[updateTimeSessionKey] as IHashObject;

        }
        private bool getSessionLastTimeValue(HttpSessionState session, out DateTime? nowTime)
        {
            if (session == null)
            {
                nowTime = null;
                return false;
            }
            var lasttimestr = session[sessionLastTimeKey];
            if (lasttimestr == null)
            {
                nowTime = null;
                return false;
            }
            nowTime = Convert.ToDateTime(lasttimestr);
            return true;
        }
        public IHashObject GetClientChangeItems(string[] clientCacheName, HttpSessionState session, IUserIdentifier userIdentifier)
        {
            var timeDate = lastTime;
            if (session == null)
            {
                return new HashObject();
            }

            getSessionLastTimeValue(session, out DateTime? nowTime);
            // Nothing was recorded since this session last asked, e.g. both are 10:05, so nothing
            // is reported and the session is left untouched.
            if (nowTime != null && timeDate != null && nowTime == timeDate)
            {
                return new HashObject();
            }

            var amhoth = session[updateTimeSessionKey] as IHashObject;
            if (amhoth == null)
            {
                amhoth = new HashObject();
            }

            IHashObject nowhoth = amhoth.Clone();

            if (defineConfiguration == null)
            {
                return new HashObject();
            }
            var result = new HashObject();
            var newresult = new HashObject();

            var now = DateTime.Now;
            foreach (var item in clientCacheName)
            {
                // With no version recorded, every requested name is reported with now, and none of
                // them goes into newresult.
                if (!timeDate.HasValue)
                {
                    result[item] = now;
                    continue;
                }
                CacheDataBaseData cacheData;
                if (!defineConfiguration.CacheDataProvider.TryGetValue(item, out cacheData))
                {
                    continue;
                }
                if (!cacheData.IsWriteClient)
                {
                    continue;
                }
                int tenantId = 0, userId = 0;
                if (userIdentifier != null)
                {
                    if (cacheData.Level != ServerCacheLevel.Program)
                    {
                        tenantId = userIdentifier.TenantId;
                    }
                    if (cacheData.Level == ServerCacheLevel.User)
                    {
                        userId = userIdentifier.UserId;
                    }
                }
                var name = toName(item, tenantId, userId);
                var serverDate = getValue(name);
                newresult[item] = serverDate;
                DateTime? historyDate = null;
                if (nowhoth.ContainsKey(item) && nowhoth[item] != null)
                {
                    historyDate = Convert.ToDateTime(nowhoth[item]);
                }
                // Reported when the dates differ or the session never saw one. For example, 10:00
                // in the session against 10:05 on the server is reported, but 10:05 against 10:05
                // is not. A null server date with no history is still reported, with a null value.
                if (historyDate != serverDate || historyDate == null)
                {
                    result[item] = serverDate;
                }
                newresult[item] = serverDate;
            }
            // The stored map holds only the names processed in this call, so names left out of
            // this request lose their history and are reported again later.
            if (session != null)
            {
                session[sessionLastTimeKey] = timeDate;
                session[updateTimeSessionKey] = newresult;
            }

            return result;
        }

        public void Clear()
        {
            lastTime = null;
            _cacheVersions.Clear();

        }

        /// <summary>
        /// Removes the exact scoped key, then every key whose text starts with clientCacheName,
        /// covering all tenants and users of that cache; lastTime is not moved here.
        /// </summary>
        public void Remove(string clientCacheName, IUserIdentifier userIdentifier)
        {
            DateTime now;
            CacheDataBaseData cacheData;
            if (!defineConfiguration.CacheDataProvider.TryGetValue(clientCacheName, out cacheData))
            {
                return;
            }
            int tenantId = 0, userId = 0;
            if (userIdentifier != null)
            {
                if (cacheData.Level != ServerCacheLevel.Program)
                {
                    tenantId = userIdentifier.TenantId;
                }
                if (cacheData.Level == ServerCacheLevel.User)
                {
                    userId = userIdentifier.UserId;
                }
            }
            var name = toName(clientCacheName, tenantId, userId);
            _cacheVersions.TryRemove(name, out now);

            _cacheVersions.Where(selector => selector.Key.StartsWith(clientCacheName)).ToList().ForEach(action =>
             {
                 _cacheVersions.TryRemove(action.Key, out now);
             });

        }

        /// <summary>
        /// Stamps every existing key that starts with clientCacheName with now, e.g. Foo updates
        /// both Foo_0_0 and Foo_3_7. No new keys are added, and the moved marker makes sessions
        /// compare again.
        /// </summary>
        public void UpdateStartsWithName(string clientCacheName, DateTime now)
        {
            lastTime = now;
            _cacheVersions.Where(selector => selector.Key.StartsWith(clientCacheName)).ToList().ForEach(action =>
            {
                _cacheVersions[action.Key] = now;
            });
        }
    }
}
