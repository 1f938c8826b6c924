/*
 * Base class for user-level providers. Each tenant database gets its own named cache,
 * "User_<CacheName>_<dbName>", and entries inside it are keyed by user ID. GetData needs a
 * configuration, a positive user ID and a non-blank DB name, and loads the subclass's GetDataBase
 * result on a miss. Invalidation works at three scopes: Invalidate(dbName, userID) drops one
 * user's entry, Invalidate(dbName) drops a database's whole named cache, and Clear drops every
 * database's cache for this provider through a prefix match.
 */
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Caching;
using Galbenia.Dependency;
using Galbenia.Web.Caches;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Caches
{
    public abstract class UserSettingProvider : IUserSettingProvider
	{
        protected ICachesConfiguration configuration { get; set; }

        protected IIocManager iocManager { get; set; }
        protected ICacheManager cacheManager { get; private set; }

        /// <summary>
        /// Unlike the tenant base, the name is exposed publicly and is read-only after
        /// construction.
        /// </summary>
        public string CacheName { get; private set; }

        public UserSettingProvider(string cacheName, IIocManager ioc, ICacheManager _cacheManager, ICachesConfiguration _config)
        {
            CacheName = cacheName;
            iocManager = ioc;
            cacheManager = _cacheManager;
            configuration = _config;
        }

     

        /// <summary>
        /// 缓存名称
        /// </summary>
        private string GetCacheName(string dbname)
        {
            // For example, database "db01" gives "User_<CacheName>_db01"; with an empty name
            // the result is the prefix that Clear uses.
            return $"{CacheLevel().ToString()}_{CacheName}_{dbname}";
        }


        /// <summary>
        /// The key is the user ID alone, because the database already appears in the cache name; a
        /// null ID becomes "0", so (db01, null) gives "0".
        /// </summary>
        private string GetCacheKey(string dbName,string userID)
        {
            dbName = dbName ?? "";
            userID = userID ?? "0";

            return userID;
        }

        protected ILogger Log
        {
            get
            {
                if (configuration == null)
                {
                    return new NullLogger();
                }
                var logger = configuration.Logger;
                if (logger == null)
                {
                    logger = new NullLogger();
                }
                return logger;
            }
        }


        public virtual CacheDataResult GetData()
        {
            //租户的设置信息
            if (configuration == null)
            {
                return null;
            }
            var key = configuration.GetDBName();
            var userID = configuration.userID();
            // A zero or negative user ID yields no data, and nothing is loaded or cached.
            if (userID <= 0)
            {
                return null;
            }
            if (key.IsNullOrWhiteSpace())
            {
                return null;
            }
            // For example, database db01 gives the cache "User_<CacheName>_db01".
            var cacheName = GetCacheName(key);

            var key2 = GetCacheKey(key, userID.ToString()); 
            if (key2.IsNullOrWhiteSpace())
            {
                return null;
            }
            // The loader runs only when this user's key is missing from the database's named
            // cache.
            return (CacheDataResult)cacheManager.GetCache(cacheName).Get(key2, () =>
            {
                Log.DebugFormat("缓存-DigitConfigManager.GetData，database:{0}，ClassType:{1}", key2,  this.GetType());
                return ConvertDataBaseData();
            });
        }

        protected CacheDataResult ConvertDataBaseData()
        {
            var td = GetDataBase(configuration);
            if (td == null)
            {
                return null;
            }
            return new CacheDataResult
            {
                Data = td,
                Version = DateTime.Now
            };
        }


        public virtual void Invalidate()
        {
            var key = configuration.GetDBName();
            // Requires configuration to be set, since it is used without a null check.
            var userID = configuration.userID().ToString();

            var cacheName = GetCacheName(key);
            var key2 = GetCacheKey(key, userID); 
            var cache = cacheManager.GetCache(cacheName);
            // GetCacheKey returns its second argument, so this is still the user ID; db01 with
            // user 42 removes key "42" from "User_<CacheName>_db01".
            var kex = GetCacheKey(cacheName, key2);
            cache.Remove(kex);
        }


        /// <summary>
        /// A null userID maps to key "0", matching what GetCacheKey produces everywhere else.
        /// </summary>
        public void Invalidate(string dbName, string userID)
        {
            var cacheName = GetCacheName(dbName);
            var key2 = GetCacheKey(dbName, userID);
            var cache = cacheManager.GetCache(cacheName);
            cache.Remove(key2);
        }

        public virtual void Clear()
        {
            // An empty name gives the prefix "User_<CacheName>_", which matches every database's
            // cache for this provider.
            var cacheName = GetCacheName("");
            cacheManager.ClearStartsWith(cacheName);
        }

        public virtual void Clear(string dbName)
        {
            // Same effect as Invalidate(dbName): the database's whole named cache is removed,
            // covering all of its users.
            this.Invalidate(dbName);
        }

        public virtual void Invalidate(string dbName)
        {
            var cacheName = GetCacheName(dbName);
            // Removes the named cache itself rather than a single key, so every user entry for
            // that database goes.
            cacheManager.Remove(cacheName);
        }


        /// <summary>
        /// Not virtual, so every subclass stays at User level and keeps the same cache naming.
        /// </summary>
        public ServerCacheLevel CacheLevel()
        {
            return ServerCacheLevel.User;
        }

        public abstract object GetDataBase(ICachesConfiguration config);
        public abstract string ClientCacheKey();

    }

}
