/*
 * Keeps one PtypeBaseInfoCache per master database and account in a static dictionary, with static
 * helpers that resolve the current session's cache and act on it. Each lookup rebuilds the key
 * from ConnectionUtils.GetFxMasterDBName and SessionManager.AccountId(), so only the logged-in
 * account's cache is used. Background refreshes get the key string from the wrappers and look the
 * cache up by it. Reads fall back to a direct query through a new data provider when no cache is
 * registered.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;
using System.Threading;

namespace TelriDor.Web.Config.BaseInfoCache.Ptype
{
    /// <summary>
    /// Static registry of product caches keyed by "&lt;master db name&gt;_&lt;account id&gt;". Access
    /// through the members of this class is synchronised, as the background refresh threads read it.
    /// </summary>
    public static class PtypeBaseInfoSetting
    {

        /// <summary>
        /// 存储商品基本信息的缓存(一个dll可对应多个账套，因此放在有账套标识的变量里)
        /// </summary>
        public static Dictionary<string, PtypeBaseInfoCache> _ptypeBaseInfoCacheCollection = new Dictionary<string, PtypeBaseInfoCache>();
        /// <summary>
        /// Taken only by the methods of this class; direct use of the public dictionary bypasses
        /// it.
        /// </summary>
        private static readonly object _ptypeBaseInfoCacheLock = new object();
        /// <summary>
        /// 获取当前session里创建的商品基本信息缓存
        /// </summary>
        /// <returns></returns>
        public static PtypeBaseInfoCache get_ptypeBaseInfoCache()
        {
            PtypeBaseInfoCache ptypeBaseInfoCache;
            // E.g. master database "Main" and account 7 give "Main_7", the key
            // set_ptypeBaseInfoCache must have used.
            string sessionCacheKey = ConnectionUtils.GetFxMasterDBName + "_" + SessionManager.AccountId();
            lock (_ptypeBaseInfoCacheLock)
            {
                _ptypeBaseInfoCacheCollection.TryGetValue(sessionCacheKey, out ptypeBaseInfoCache);
            }
            // Null when no cache is registered; each caller below uses ?. or a null check.
            return ptypeBaseInfoCache;
        }
        /// <summary>
        /// 根据缓存key，获取上次初始化商品信息时存储的商品信息
        /// </summary>
        /// <returns></returns>
        public static PtypeBaseInfoCache get_ptypeBaseInfoCache(string cacheKey)
        {
            PtypeBaseInfoCache ptypeBaseInfoCache;
            lock (_ptypeBaseInfoCacheLock)
            {
                _ptypeBaseInfoCacheCollection.TryGetValue(cacheKey, out ptypeBaseInfoCache);
            }
            return ptypeBaseInfoCache;
        }
        /// <summary>
        /// 根据缓存key，存储商品信息，SET操作
        /// </summary>
        /// <returns></returns>
        public static void set_ptypeBaseInfoCache(string cacheKey, PtypeBaseInfoCache ptypeBaseInfoCache)
        {
            // Adds a new key or replaces the existing cache, so the last call wins.
            lock (_ptypeBaseInfoCacheLock)
            {
                if (_ptypeBaseInfoCacheCollection.ContainsKey(cacheKey) == false)
                {
                    _ptypeBaseInfoCacheCollection.Add(cacheKey, ptypeBaseInfoCache);
                }
                else
                {
                    _ptypeBaseInfoCacheCollection[cacheKey] = ptypeBaseInfoCache;
                }
            }
        }
        /// <summary>
        /// Settable; defaults to IocInstance.Log.
        /// </summary>
        public static ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 执行一次，添加缓存，第一次用
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static void SetCacheBaseInfo(string key)
        {
            try
            {
                // Empty keys are skipped; with no registered cache the ?. call does nothing, and
                // query failures are logged, not thrown.
                if (string.IsNullOrEmpty(key))
                {
                    return;
                }
                PtypeBaseInfoCache ptypeBaseInfoCache = get_ptypeBaseInfoCache();
                ptypeBaseInfoCache?.CacheBaseInfo(key);
            }
            catch (System.Exception ex)
            {
                Logger.Log(LogLevel.Error, "商品" + key + "缓存更新失败："+ ex.Message, ex);
            }
        }
        /// <summary>
        /// 重新生成所有的caceh文件
        /// </summary>
        public static void RefresAllCacheBaseInfo()
        {
            try
            {
                PtypeBaseInfoCache ptypeBaseInfoCache = get_ptypeBaseInfoCache();
                // The full refresh only queries under Redis; other caches are left as they are.
                ptypeBaseInfoCache?.RefreshAllCacheBaseInfo();
            }
            catch (System.Exception ex)
            {
                Logger.Log(LogLevel.Error, "所有商品信息缓存更新失败："+ ex.Message, ex);
            }
        }
        /// <summary>
        /// 线程调用的函数
        /// </summary>
        /// <param name="cacheKey"></param>
        public static void RefreshPartCacheBaseInfoInTread(object cacheKey)
        {
            try
            {
                // The key arrives as an object because of ParameterizedThreadStart and must be the
                // string built by the wrapper; an unknown key does nothing.
                PtypeBaseInfoCache ptypeBaseInfoCache = get_ptypeBaseInfoCache((string)cacheKey);
                ptypeBaseInfoCache?.RefreshPartCacheBaseInfo();
            }
            catch (System.Exception ex)
            {
                Logger.Log(LogLevel.Error, "部分商品信息缓存更新失败：" + ex.Message, ex);
            }
        }
        /// <summary>
        /// 线程调用的函数
        /// </summary>
        /// <param name="cacheKey"></param>
        public static void RefresAllCacheBaseInfoInTread(object cacheKey)
        {
            try
            {
                PtypeBaseInfoCache ptypeBaseInfoCache = get_ptypeBaseInfoCache((string)cacheKey);
                // With ?. here, a key with no registered cache ends quietly, without a log entry.
                ptypeBaseInfoCache?.RefreshAllCacheBaseInfo();
            }
            catch (System.Exception ex)
            {
                Logger.Log(LogLevel.Error, "所有商品信息缓存更新失败：" + ex.Message, ex);
            }
        }
        /// <summary>
        /// 生成查询所有的商品缓存数据文件
        /// </summary>
        public static void RefreshAllCacheBaseInfoWrap()
        {
            // The key is read from the session on the calling thread and handed to the worker as
            // its start argument; the worker is a lowest-priority background thread, so this
            // returns at once and the thread does not keep the process alive.
            string cacheKey = ConnectionUtils.GetFxMasterDBName + "_" + SessionManager.AccountId();
            Thread thread = new Thread(new ParameterizedThreadStart(RefresAllCacheBaseInfoInTread));
            thread.Priority = ThreadPriority.Lowest;
            thread.IsBackground = true;
            thread.Start(cacheKey);
        }
        /// <summary>
        /// 生成查询所有的商品缓存数据文件
        /// </summary>
        public static void RefreshPartCacheBaseInfoWrap()
        {
            // Same as the full wrapper but runs the partial refresh, which also covers non-Redis
            // caches.
            string cacheKey = ConnectionUtils.GetFxMasterDBName + "_" + SessionManager.AccountId();
            Thread thread = new Thread(new ParameterizedThreadStart(RefreshPartCacheBaseInfoInTread));
            thread.Priority = ThreadPriority.Lowest;
            thread.IsBackground = true;
            thread.Start(cacheKey);
        }
        /// <summary>
        /// 获取不同登录账套设置的字段缓存值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="datafield"></param>
        /// <returns></returns>
        public static object GetValue(string key, string datafield)
        {
            object result = null;
            // If key or datafield is empty, this returns null.
            if (string.IsNullOrEmpty(key) == false && string.IsNullOrEmpty(datafield) == false && get_ptypeBaseInfoCache() != null)
            {
                // The registered cache is looked up again here, which is a second dictionary
                // lookup under the lock.
                result = get_ptypeBaseInfoCache().GetValue(key, datafield.ToLower());
            }
            else if (string.IsNullOrEmpty(key) == false && string.IsNullOrEmpty(datafield) == false)
            {
                //当前账户无缓存设置，则从数据库中动态获取，避免报错
                PtypeBaseInfoCacheDataProvider ptypeBaseInfoProvider = new PtypeBaseInfoCacheDataProvider(ConnectionUtils.GetSessionConnectionString, SessionManager.AccountId().ToString(), WebUtils.AppRootPath);
                IHashObject cacheResult = (IHashObject)ptypeBaseInfoProvider.CacheBaseInfo(key);
                // SelectFirstRow may return null for an unknown id; the result is then null.
                result = cacheResult?[datafield.ToLower()];
            }
            return result;
        }

        public static IHashObject GetValue(string key)
        {
            // Starts as an empty HashObject, so an empty key returns an empty object rather than
            // null.
            IHashObject result = new HashObject();
            if (string.IsNullOrEmpty(key) == false)
            {
                if (get_ptypeBaseInfoCache() != null)
                {
                    result = get_ptypeBaseInfoCache().GetValue(key);
                }
                else
                {
                    //当前账户无缓存设置，则从数据库中动态获取，避免报错
                    PtypeBaseInfoCacheDataProvider ptypeBaseInfoProvider = new PtypeBaseInfoCacheDataProvider(ConnectionUtils.GetSessionConnectionString, SessionManager.AccountId().ToString(), WebUtils.AppRootPath);
                    // May be null when no row matches, and with no try/catch a non-numeric key
                    // throws out of this method.
                    result = (IHashObject)ptypeBaseInfoProvider.CacheBaseInfo(key);
                }
            }
            return result;
        }
        /// <summary>
        /// 清除key的相关缓存
        /// </summary>
        /// <param name="key"></param>
        public static void ClearBaseInfo(string key)
        {
            if (string.IsNullOrEmpty(key) == false)
            {
                // Clears the entry only in the current session's cache.
                PtypeBaseInfoCache ptypeBaseInfoCache = get_ptypeBaseInfoCache();
                ptypeBaseInfoCache?.ClearBaseInfo(key);
            }
        }

    }
}
