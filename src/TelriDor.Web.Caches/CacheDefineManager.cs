/*
 * Loads per-user cache data on demand and invalidates it. The GetData overloads turn the user
 * context into a key and look it up in the memory-cache region named after the cache. On a miss
 * they run QueryDBData, which resolves the provider type configured for that cache name, queries
 * it, stamps the result with the load time and records that time with the client version manager.
 * Keys loaded this way are also tracked in allCacheItems, which the prefix searches in FindKey and
 * Clear read. Remove and Clear drop entries from both the region and that set, then notify
 * clients.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Runtime.Session;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Caching;

namespace TelriDor.Web.Caches
{
    public class CacheDefineManager : ICacheDefineManager
    {
        private readonly TelriDor.Web.Caches.ClientCaches.IUserClientCacheVersionManager userClientCache;
        private readonly ICacheDefineConfiguration configuration;
        private readonly Galbenia.Dependency.IIocManager iocManager;
        private readonly Galbenia.Web.Caches.IMemoryCacheManager cacheManager;
        /// <summary>
        /// Set of keys loaded through a provider; only the keys are read here, and entries placed
        /// in a region by other code never appear in FindKey or GetAllCachKey.
        /// </summary>
        protected readonly ConcurrentDictionary<string, string> allCacheItems;
        public CacheDefineManager(IIocManager ioc,  Galbenia.Web.Caches.IMemoryCacheManager cacheManager, ICacheDefineConfiguration configuration, TelriDor.Web.Caches.ClientCaches.IUserClientCacheVersionManager clientCache)
        {

            this.iocManager = ioc;
            this.cacheManager = cacheManager;
            this.configuration = configuration;
            this.userClientCache = clientCache;

            allCacheItems = new ConcurrentDictionary<string, string>();
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public CacheDataResult GetData(string cacheName, IUserContext userContext, ServerCacheLevel level)
        {
            // The "obj" suffix keeps these keys apart from the "entity" keys GetData<T> stores in
            // the same region; Remove builds its prefixes with the same two suffixes.
            var key = userContext.ToCacheKey(level, cacheName, "obj");

            return getData(cacheName, key, userContext);
        }

        /// <summary>
        /// ClientCacheManager.GetData calls this with userID 0 below User level and companyID 0 at
        /// Program level, so those zeros reach ToCacheKey through the UserContext.
        /// </summary>
        public CacheDataResult GetData(string cacheName, string dbname, long companyID, int tenantID, int userID)
        {
            return GetData(
                cacheName
                , new UserContext(dbname, companyID, tenantID, userID)
                );
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public CacheDataResult GetData(ClientCacheKeyItems cacheKey, IUserContext userContext)
        {
            // The enum member's name is the cache name, matching the names TorreNexCachesModule
            // registers with ToString.
            return GetData(cacheKey.ToString(), userContext);
        }


        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="userInfo"></param>
        /// <param name="cacheKey">租户库默认按租户级别加载级数据(companyId为null或0则级别变成用户级)，其他库按数据库默认级别加载</param>
        /// <returns></returns>
        public CacheDataResult GetData(string cacheName, IUserContext userContext)
        {
            // A null context gets an empty HashObject stamped with the current time, and nothing
            // is cached.
            if (userContext == null)
            {
                return new CacheDataResult { Data = new HashObject(), Version = DateTime.Now };
            }

            //1,检查内存存没有配置
            var cache = cacheManager.GetCache(cacheName);

            var key = userContext.ToCacheKey(cacheName, "obj");

            return getData(cacheName, key, userContext);
        }

        private CacheDataResult getData(string cacheName, string key, IUserContext userContext)
        {
            // Without a key nothing is read or stored; the caller gets the same empty result as
            // for a null context.
            if (key.IsNullOrWhiteSpace())
            {
                return new CacheDataResult { Data = new HashObject(), Version = DateTime.Now };
            }
            //2,配置里没有，尝试查找客户端需要的数据
            var result = (CacheDataResult)cacheManager.GetCache(cacheName).Get(key, () =>
             {
                 // Runs only on a miss; the key is tracked only when the query returned data, so
                 // failed loads leave no entry for FindKey.
                 var data = QueryDBData(cacheName, userContext);
                 if (data != null)
                 {
                     addorUpdateKey( key);
                 }
                 $"缓存名称：{cacheName},键值：{userContext}".LogWithCache();

                 return data;
             });
            // A missing definition, provider or query result ends here as an empty HashObject
            // result, so callers never receive null.
            if (result == null)
            {
                result = new CacheDataResult { Data = new HashObject(), Version = DateTime.Now };
            }
            return result;
        }

        /// <summary>
        /// 获取缓存数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cacheKey"></param>
        /// <param name="userContext"></param>
        /// <returns></returns>
        public CacheDataResult<T> GetData<T>(string cacheKey, IUserContext userContext) where T : class, new()
        {
            //1,检查内存存没有配置
            var cache = cacheManager.GetCache(cacheKey);

            // Same region as the untyped overload but with the "entity" suffix, so typed and
            // untyped copies of one cache are held under separate keys.
            var key = userContext.ToCacheKey(cacheKey, "entity");
            var result = (CacheDataResult<T>)cache.Get(key, () =>
            {
                var data = this.QueryDBData<T>(cacheKey, userContext);
                if (data != null)
                {
                    addorUpdateKey( key);
                }
                $"重新查询key：{key}".LogWithCache();
                return data;
            });
            if (result == null)
            {
                // Unlike the untyped path, this fallback keeps Data null, so callers must check
                // it.
                result = new CacheDataResult<T> { Data = null, Version = DateTime.Now };
            }
            return result;


        }
        /// <summary>
        /// 获取缓存数据库提供程序
        /// </summary>
        /// <param name="cacheKey"></param>
        /// <returns></returns>
        CacheDataBaseData getCacheProvider(string cacheKey)
        {
            CacheDataBaseData data = null;
            // Lookup is by exact cache name in the configuration's dictionary; an unregistered
            // name yields null and no load.
            if (configuration.CacheDataProvider.TryGetValue(cacheKey, out data))
            {
                return data;
            }
            return null;
        }
        /// <summary>
        /// 查找数据库
        /// </summary>
        /// <param name="cacheKey"></param>
        /// <param name="userContext"></param>
        /// <returns></returns>
        CacheDataResult QueryDBData(string cacheKey, IUserContext userContext)
        {
            // Each missing link (definition, provider type, resolved provider, query result)
            // returns null, which getData turns into an empty result.
            var cacheProvider = getCacheProvider(cacheKey);
            if (cacheProvider == null)
            {
                return null;
            }
            var dbProvider = cacheProvider.DataBaseProvider;
            if (dbProvider == null)
            {
                return null;
            }

            // Taken before the query, so Version marks when loading started; the same instant is
            // given to the client version manager below, keeping server and client versions equal.
            var createTime = DateTime.Now;
            CacheDataResult cacheData = new CacheDataResult();
            // A provider instance is resolved by its registered type for each load and disposed
            // when the block ends.
            using (var wrapper = this.iocManager.ResolveAsDisposable<IDataBaseProvider>(dbProvider))
            {
                if (wrapper == null)
                {
                    return null;
                }
                if (wrapper.Object == null)
                {
                    return null;
                }

                var data = wrapper.Object.Query(userContext);
                if (data == null)
                {
                    return null;
                }
                cacheData.Version = createTime;
                cacheData.Data = data;

            }
            // The version is recorded only after a successful load, under the cache name (not the
            // full key) and the context's company, tenant and user.
            userClientCache?.AddOrUpdateVersion(cacheKey, new UserIdentifier(userContext.CompanyID, userContext.TenantId, userContext.UserId), createTime);
            return cacheData;
        }


        /// <summary>
        /// Typed variant: the provider's result must implement IHashObject and is mapped to T with
        /// ToEntity; any other result type returns null and records no version.
        /// </summary>
        CacheDataResult<T> QueryDBData<T>(string cacheKey, IUserContext userContext) where T : class, new()
        {
            var cacheProvider = getCacheProvider(cacheKey);
            if (cacheProvider == null)
            {
                return null;
            }
            var dbProvider = cacheProvider.DataBaseProvider;
            if (dbProvider == null)
            {
                return null;
            }

            var createTime = DateTime.Now;
            using (var wrapper = this.iocManager.ResolveAsDisposable<IDataBaseProvider>(dbProvider))
            {
                if (wrapper == null)
                {
                    return null;
                }
                if (wrapper.Object == null)
                {
                    return null;
                }

                var data = wrapper.Object.Query(userContext);
                if (data == null)
                {
                    return null;
                }
                if (data is IHashObject)
                {

                    var cacheData = new CacheDataResult<T>();
                    cacheData.Version = createTime;
                    cacheData.Data = (data as IHashObject).ToEntity<T>();


                    userClientCache?.AddOrUpdateVersion(cacheKey, new UserIdentifier(userContext.CompanyID, userContext.TenantId, userContext.UserId), createTime);
                    return cacheData;

                }

                return null;

            }
        }

        void addorUpdateKey(string key)
        {
            // A new key maps to itself; for an existing key only the value is replaced with the
            // lowered, trimmed key, while the key itself stays as given.
            allCacheItems.AddOrUpdate(key, key, (k, v) =>
            {
                return key.ToLower().Trim();
            });
        }

        /// <summary>
        /// 查找以profix开头的key
        /// </summary>
        /// <param name="profix"></param>
        /// <returns></returns>
        System.Collections.Generic.IList<string> findProfixKey(string profix)
        {
            if (allCacheItems.Count() <= 0)
            {
                return new System.Collections.Generic.List<string>();
            }
            // The prefix is lowered and trimmed before matching, while stored keys keep the form
            // they were added with.
            var keys = (allCacheItems.Where(pre => pre.Key.StartsWith(profix.ToLower().Trim())).Select(selector => selector.Key));
            if (keys == null)
            {
                return new System.Collections.Generic.List<string>();
            }
            return keys.ToList();
        }
        /// <summary>
        /// 移除指定key
        /// </summary>
        /// <param name="key"></param>
        void removeCacheItemKey(string key)
        {
            string val = "";
            // TryRemove does nothing when the key is absent, so removing an untracked key has no
            // effect.
            allCacheItems.TryRemove(key, out val);
        }

        /// <summary>
        /// 移除一类缓存
        /// </summary>
        /// <param name="cacheName"></param>
        /// <param name="userid"></param>
        /// <param name="tenantId"></param>
        /// <param name="companyId"></param>
        public void Remove(string cacheName, int userid, int tenantId, long companyId)
        {
            Galbenia.Web.Caches.ICache cache = cacheManager.GetCache(cacheName);
            if (cache == null)
            {
                return;
            }

            // Both suffixes are removed, so the untyped and typed copies for this identity go
            // together.
            var objKey = cacheName.ToCacheStartsWithKey(companyId, tenantId, userid, "obj");
            var entityKey = cacheName.ToCacheStartsWithKey(companyId, tenantId, userid, "entity");
            cache.Remove(objKey);
            removeCacheItemKey(objKey);

            cache.Remove(entityKey);
            removeCacheItemKey(entityKey);
            // Clients are notified after both removals, for this identity only.
            notify(cacheName, new UserIdentifier(companyId, tenantId, userid));
        }
        void notify(string cacheName, IUserIdentifier useridentitfier)
        {
            // Resolved on each call because the module registers IClientCacheManager as transient.
            // The version manager is updated before the Query notification is pushed, and that
            // update is skipped when no version manager was injected.
            var clientCacheManager = iocManager.Resolve<IClientCacheManager>();
            //更新客户端版本缓存
            userClientCache?.UpdateStartsWithName(cacheName, DateTime.Now);
            //通知客户端更新缓存数据
            clientCacheManager.RealTimeNotify(useridentitfier, cacheName);
        }

        /// <summary>
        /// 移除所有该类型缓存
        /// </summary>
        /// <param name="cacheName"></param>
        public void RemoveMatchAllKey(string cacheName, int tenantId, long companyId)
        {
            Galbenia.Web.Caches.ICache cache = cacheManager.GetCache(cacheName);
            if (cache == null)
            {
                return;
            }

            // userid -1 is passed as FindKey's user part, and unlike Remove and Clear, no client
            // notification is sent.
            foreach (var key in FindKey(cacheName, -1, tenantId, companyId))
            {
                cache.Remove(key);
                removeCacheItemKey(key);
            }
        }
        void removeCacheKey(string cacheName)
        {
            // Forgets tracked keys starting with the cache name plus an underscore; the cached
            // values themselves are left to the caller.
            var keys = findProfixKey(cacheName + "_");
            if (keys == null || keys.Count() <= 0)
            {
                return;
            }
            foreach (var key in keys)
            {
                removeCacheItemKey(key);
            }
        }
        /// <summary>
        /// 清除一类缓存
        /// </summary>
        /// <param name="cacheName"></param>
        public void Clear(string cacheName)
        {
            Galbenia.Web.Caches.ICache cache = cacheManager.GetCache(cacheName);
            if (cache == null)
            {
                return;
            }
            // The whole region is emptied first, then the tracked keys are forgotten, then a
            // notification goes out with company, tenant and user all 0.
            cache.Clear();
            removeCacheKey(cacheName);

            notify(cacheName, new UserIdentifier(0, 0, 0));
        }

        /// <summary>
        /// 查找缓存的key
        /// </summary>
        /// <param name="cacheKey"></param>
        /// <param name="userid"></param>
        /// <param name="tenantID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public System.Collections.Generic.IList<string> FindKey(string cacheKey, int userid = -1, int tenantId = -1, long companyId = -1)
        {
            // Missing parts default to -1 and the suffix is empty, where Remove passes "obj" or
            // "entity"; the prefix then goes through findProfixKey's lowering.
            var key = cacheKey.ToCacheStartsWithKey(companyId, tenantId, userid, "");
            return findProfixKey(key);
        }
        /// <summary>
        /// 获取所有的cachkey
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.IList<string> GetAllCachKey()
        {
            // A copy of the tracked keys at this moment; later loads do not change the returned
            // list.
            return allCacheItems.Keys.ToList();
        }
        /// <summary>
        /// 移除指定的键
        /// </summary>
        /// <param name="cacheName"></param>
        /// <param name="key"></param>
        public void Remove(string cacheName, string key)
        {
            var cache = cacheManager.GetCache(cacheName);
            if (cache == null)
            {
                return;
            }
            // The key is used as given in both the region and the tracked set, and a notification
            // with identity 0/0/0 follows.
            cache.Remove(key);
            string val;
            allCacheItems.TryRemove(key, out val);

            notify(cacheName, new UserIdentifier(0, 0, 0));
        }
    }
}
