/*
 * Base class for tenant providers. Each provider owns one named cache, "<level>_<name>", whose
 * entries are keyed by tenant DB name. Each entry is a CacheDataResult wrapping the subclass's
 * GetDataBase result together with its load time. GetData loads on a miss, Invalidate removes one
 * database's entry and Clear empties the whole named cache. Subclasses supply GetDataBase and
 * ClientCacheKey, and overriding CacheLevel changes the cache name.
 */
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Caching;
using Galbenia.Dependency;
using Galbenia.Web.Caches;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Caches
{
    public abstract class TenantSettingProvider: ITenantSettingProvider
	{
        protected ICachesConfiguration configuration { get; set; }

        protected IIocManager iocManager { get; set; }
        protected ICacheManager cacheManager { get; private set; }

        /// <summary>
        /// Combined with CacheLevel in GetCacheName; it is never used on its own as a cache name.
        /// </summary>
        private string cacheName { get; set; }

        public TenantSettingProvider(string _cacheName,IIocManager ioc,ICacheManager _cacheManager,ICachesConfiguration _config)
        {
            cacheName = _cacheName;
            iocManager = ioc;
            cacheManager = _cacheManager;
            configuration = _config;
        }

     

        /// <summary>
        /// 缓存名称
        /// </summary>
        protected string GetCacheName()
        {
            // For example, level Tenant and name "DigitConfigSettingProvider" give
            // "Tenant_DigitConfigSettingProvider".
            return $"{CacheLevel().ToString()}_{cacheName}";
        }

        protected ILogger Log
        {
            get
            {
                if(configuration == null)
                {
                    return new NullLogger();
                }
                var logger = configuration.Logger;
                if(logger == null)
                {
                    logger = new NullLogger();
                }
                return logger;
            }
        }

        protected CacheDataResult ConvertDataBaseData()
        {
            // The subclass loads using this provider's own configuration, not a caller-supplied
            // one.
            var td = GetDataBase(configuration);
            if(td == null)
            {
                return null;
            }
            // The load time becomes Version, which GetVersion reports until the entry is removed
            // and reloaded.
            return new CacheDataResult
            {
                Data = td,
                Version = DateTime.Now
            };
        }


        public virtual CacheDataResult GetData()
        {
            //租户的设置信息
            var cache = cacheManager.GetCache(GetCacheName());
            if (configuration == null)
            {
                return null;
            }
            // Keying by tenant DB name gives each company database its own entry in the shared
            // named cache.
            var key = configuration.GetDBName();

            if (key.IsNullOrWhiteSpace())
            {
                return null;
            }
            // The factory runs only on a miss; a blank key or null configuration returns null
            // before the cache lookup.
            return (CacheDataResult)cache.Get(key, () =>
            {
                Log.DebugFormat("缓存-DigitConfigManager.GetData，database:{0}，ClassType:{1}", key, this.GetType());
                return ConvertDataBaseData();
            });
        }

        public virtual void Clear()
        {
            var cache = cacheManager.GetCache(GetCacheName());
            if (cache == null)
            {
                return;
            }
            cache.Clear();
        }


        public virtual void Invalidate(string dbName)
        {
            var cache = cacheManager.GetCache(GetCacheName());
            if (cache == null || dbName.IsNullOrWhiteSpace())
            {
                return;
            }
            // Removes only this database's entry; other tenants' entries stay cached.
            cache.Remove(dbName);
        }


        public virtual void Invalidate()
        {
            var cache = cacheManager.GetCache(GetCacheName());
            // Requires configuration to be set, since GetDBName is called without a null check.
            var key = configuration.GetDBName();
            if (cache == null || key.IsNullOrWhiteSpace())
            {
                return;
            }
            cache.Remove(key);
        }



        public virtual ServerCacheLevel CacheLevel()
        {
            return ServerCacheLevel.Tenant;
        }

        /// <summary>
        /// Returning null makes GetData return null instead of a result.
        /// </summary>
        public  abstract object GetDataBase(ICachesConfiguration config);
        public  abstract string ClientCacheKey();
    }

}
