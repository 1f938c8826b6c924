/*
 * Hands out cache data through one process-wide cache define manager, so callers never have to
 * handle a null result. The static constructor resolves that manager and the session once from the
 * application's default container, and every method then reads those shared static fields. Each
 * lookup passes its arguments straight to GetData. When GetData returns null, the lookup
 * substitutes an empty HashObject stamped with the current time.
 */
using System;
using TelriDor.Runtime.Session;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;


namespace TelriDor.Web.Caches
{
    public class AppCache
    {

        private static ICacheDefineManager defineManager;

        private static ITelriDorSession session;

        /// <summary>
        /// Runs once, when AppCache is first used. The session resolved here is the same instance
        /// passed by every later call to Get(cacheName).
        /// </summary>
        static AppCache()
        {
            defineManager = Galbenia.Web.App.ResolveDefault<ICacheDefineManager>();
            session = Galbenia.Web.App.ResolveDefault<ITelriDorSession>();
        }

        public static ICacheDefineManager CacheMgrs
        {
            get { return defineManager; }
        }


        /// <summary>
        /// 获取主数据库缓存
        /// </summary>
        /// <param name="cacheName"></param>
        /// <returns></returns>
        public static CacheDataResult GetMasterCache(string cacheName)
        {
            // Reads the cache from the master database, with 0 given for the company, tenant and
            // user. When nothing comes back, the caller gets an empty HashObject whose Version is
            // the current time, not null.
            var  re = defineManager.GetData(cacheName, ConnectionUtils.GetFxMasterDBName, 0, 0, 0);
            if (re == null)
            {
                re = new CacheDataResult
                {
                    Data = new HashObject(),
                    Version = DateTime.Now
                };
            }
            return re;
        }

        /// <summary>
        /// Uses the session captured by the static constructor rather than one supplied by the
        /// caller.
        /// </summary>
        public static CacheDataResult Get(string cacheName)
        {
            var re = defineManager.GetData(cacheName, session);
            if (re == null)
            {
                re = new CacheDataResult
                {
                    Data = new HashObject(),
                    Version = DateTime.Now
                };
            }
            return re;
        }

        /// <summary>
        /// Lets a caller look up a cache for another user context instead of the shared session.
        /// </summary>
        public static CacheDataResult Get(string cacheName, IUserContext userContext)
        {
            var re = defineManager.GetData(cacheName, userContext);
            if (re == null)
            {
                re = new CacheDataResult
                {
                    Data = new HashObject(),
                    Version = DateTime.Now
                };
            }
            return re;
        }

        /// <summary>
        /// Passes the database name and the three IDs to GetData unchanged, and only replaces a
        /// null result.
        /// </summary>
        public static CacheDataResult Get(string cacheName, string dbname, long companyID, int tenantID, int userID)
        {
            var re = defineManager.GetData(cacheName, dbname, companyID, tenantID, userID);
            if (re == null)
            {
                re = new CacheDataResult
                {
                    Data = new HashObject(),
                    Version = DateTime.Now
                };
            }
            return re;
        }

    }
}
