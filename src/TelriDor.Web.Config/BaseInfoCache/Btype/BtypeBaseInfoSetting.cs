/*
 * Holds one BtypeBaseInfoCache per master database and account in a static dictionary, with static
 * helpers that find the current session's cache and act on it. The session key is rebuilt on every
 * call from ConnectionUtils.GetFxMasterDBName and SessionManager.AccountId(), so a call only sees
 * the cache registered for the logged-in account. Refreshes can run on low-priority background
 * threads that receive the key as a string and look the cache up by it. Reads fall back to a
 * direct database query when no cache is registered, and most helpers log exceptions instead of
 * throwing them.
 */
using TelriDor.Web;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Threading;
using TelriDor.DbConnection;

namespace TelriDor.Web.Config.BaseInfoCache.Btype
{
    /// <summary>
    /// Static registry of partner caches keyed by "&lt;master db name&gt;_&lt;account id&gt;". Access
    /// through the members of this class is synchronised.
    /// </summary>
    public static class BtypeBaseInfoSetting
    {
        /// <summary>
        /// Only the methods here take this lock; code that touches the public dictionary directly
        /// does not.
        /// </summary>
        private static readonly object _btypeBaseInfoCacheLock = new object();
        /// <summary>
        /// 存储客户往来单位基本信息的缓存(一个dll可对应多个账套，因此放在有账套标识的变量里)
        /// </summary>
        public static Dictionary<string, BtypeBaseInfoCache> _btypeBaseInfoCacheCollection = new Dictionary<string, BtypeBaseInfoCache>();
        /// <summary>
        /// 获取当前session里创建的往来单位信息缓存
        /// </summary>
        /// <returns></returns>
        public static BtypeBaseInfoCache get_btypeBaseInfoCache()
        {
            BtypeBaseInfoCache _empBaseInfoCache;
            // For example, a master database named "Main" and account 7 give the key "Main_7";
            // set_btypeBaseInfoCache must have stored a cache under that same string for this
            // lookup to find it.
            string cacheKey = ConnectionUtils.GetFxMasterDBName + "_" + SessionManager.AccountId();
            lock (_btypeBaseInfoCacheLock)
                _btypeBaseInfoCacheCollection.TryGetValue(cacheKey, out _empBaseInfoCache);
            // Null when nothing is registered for the key; the callers below check for that or end
            // in their catch.
            return _empBaseInfoCache;
        }
        /// <summary>
        /// 根据缓存key，获取上次初始化往来单位信息时存储的往来单位信息
        /// </summary>
        /// <returns></returns>
        public static BtypeBaseInfoCache get_btypeBaseInfoCache(string cacheKey)
        {
            BtypeBaseInfoCache btypeBaseInfoCache;
            lock (_btypeBaseInfoCacheLock)
                _btypeBaseInfoCacheCollection.TryGetValue(cacheKey, out btypeBaseInfoCache);
            return btypeBaseInfoCache;
        }
        /// <summary>
        /// 根据缓存key，存储往来单位信息，SET操作
        /// </summary>
        /// <returns></returns>
        public static void set_btypeBaseInfoCache(string cacheKey, BtypeBaseInfoCache btypeBaseInfoCache)
        {
            // Adds the key or replaces the cache already stored under it, so the last call for a
            // key wins.
            lock (_btypeBaseInfoCacheLock)
            if (_btypeBaseInfoCacheCollection.ContainsKey(cacheKey) == false)
            {
                _btypeBaseInfoCacheCollection.Add(cacheKey, btypeBaseInfoCache);
            }
            else
            {
                _btypeBaseInfoCacheCollection[cacheKey] = btypeBaseInfoCache;
            }
        }
        /// <summary>
        /// Settable, so callers may replace the default taken from IocInstance.Log.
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
                // An empty key returns at once; with no cache for the session the ?. call does
                // nothing, and any failure from the row query is logged rather than thrown.
                if (string.IsNullOrEmpty(key))
                {
                    return;
                }
                BtypeBaseInfoCache btypeBaseInfoCache = get_btypeBaseInfoCache();
                btypeBaseInfoCache?.CacheBaseInfo(key);
            }
            catch (System.Exception ex)
            {
                Logger.Log(LogLevel.Error, "往来单位" + key + "缓存更新失败：" + ex.Message, ex);
            }
        }
        /// <summary>
        /// 执行全部，强制缓存所有往来单位
        /// </summary>
        public static void RefresAllCacheBaseInfo()
        {
            try
            {
                BtypeBaseInfoCache btypeBaseInfoCache = get_btypeBaseInfoCache();
                btypeBaseInfoCache?.RefreshAllCacheBaseInfo();
            }
            catch (System.Exception ex)
            {
                Logger.Log(LogLevel.Error, "所有往来单位缓存更新失败：" + ex.Message, ex);
            }
        }
        /// <summary>
        /// 线程调用的函数
        /// </summary>
        /// <param name="cacehKey"></param>
        public static void RefresAllCacheBaseInfoInTread(object cacehKey)
        {
            try
            {
                // The argument is an object because ParameterizedThreadStart requires it, and it
                // must be the string key; when no cache is registered under it, the call on the
                // null result throws and the catch below logs it.
                BtypeBaseInfoCache btypeBaseInfoCache = get_btypeBaseInfoCache((string)cacehKey);
                btypeBaseInfoCache.RefreshAllCacheBaseInfo();
            }
            catch (System.Exception ex)
            {
                Logger.Log(LogLevel.Error, "所有往来单位信息缓存更新失败：" + ex.Message, ex);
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
                BtypeBaseInfoCache btypeBaseInfoCache = get_btypeBaseInfoCache((string)cacheKey);
                // Runs the partial refresh, which, unlike the full one, also works for non-Redis
                // caches.
                btypeBaseInfoCache.RefreshPartCacheBaseInfo();
            }
            catch (System.Exception ex)
            {
                Logger.Log(LogLevel.Error, "部分商品信息缓存更新失败：" + ex.Message, ex);
            }
        }
        /// <summary>
        /// 重新刷新缓存文件
        /// </summary>
        public static void RefreshAllCacheBaseInfoWrap()
        {
            // The key is built here on the calling thread and passed to the worker, which only
            // uses the string; the worker is a lowest-priority background thread, so this returns
            // before the refresh ends and the thread does not keep the process alive.
            string cacheKey = ConnectionUtils.GetFxMasterDBName + "_" + SessionManager.AccountId();
            Thread thread = new Thread(new ParameterizedThreadStart(RefresAllCacheBaseInfoInTread));
            thread.Priority = ThreadPriority.Lowest;
            thread.IsBackground = true;
            thread.Start(cacheKey);
        }

        /// <summary>
        /// 重新刷新缓存文件
        /// </summary>
        public static void RefreshPartCacheBaseInfoWrap()
        {
            // Same pattern as the full wrapper, starting the partial refresh instead.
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
            try//获取往来单位拓展列捕获错误
            {
                // Uses the registered cache only when key and datafield are both non-empty and a
                // cache exists; every other case, including an empty key or datafield, takes the
                // database branch.
                if (string.IsNullOrEmpty(key) == false && string.IsNullOrEmpty(datafield) == false && get_btypeBaseInfoCache() != null)
                {
                    result = get_btypeBaseInfoCache().GetValue(key, datafield.ToLower());
                }
                else
                {
                    //当前账户无缓存设置，则从数据库中动态获取，避免报错
                    BtypeBaseInfoCacheDataProvider btypeBaseInfoProvider = new BtypeBaseInfoCacheDataProvider(ConnectionUtils.GetSessionConnectionString, SessionManager.AccountId().ToString(), WebUtils.AppRootPath);
                    IHashObject cacheResult = (IHashObject)btypeBaseInfoProvider.CacheBaseInfo(key);
                    if (null == cacheResult)
                        cacheResult = new HashObject();
                    result = cacheResult[datafield.ToLower()];
                }
                return result;
            }
            catch (Exception ex)
            {
                // Errors end here and null is returned, e.g. a non-numeric key that fails
                // Convert.ToInt32 in the provider.
                Logger.Log(LogLevel.Error, "扩展列，获取具体的基本信息内容：" + ex.Message, ex);
            }
            return result;
        }
        public static IHashObject GetValue(string key)
        {
            // An empty key yields an empty HashObject; unlike the two-argument overload this one
            // has no try/catch, and the database branch can return null when no row exists.
            IHashObject result = new HashObject();
            if (string.IsNullOrEmpty(key) == false)
            {
                if (get_btypeBaseInfoCache() != null)
                {
                    result = get_btypeBaseInfoCache().GetValue(key);
                }
                else
                {
                    //当前账户无缓存设置，则从数据库中动态获取，避免报错
                    BtypeBaseInfoCacheDataProvider btypeBaseInfoProvider = new BtypeBaseInfoCacheDataProvider(ConnectionUtils.GetSessionConnectionString, SessionManager.AccountId().ToString(), WebUtils.AppRootPath);
                    result = (IHashObject)btypeBaseInfoProvider.CacheBaseInfo(key);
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
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            // Only the logged-in account's cache is cleared; caches under other keys keep their
            // entry.
            BtypeBaseInfoCache btypeBaseInfoCache = get_btypeBaseInfoCache();
            btypeBaseInfoCache?.ClearBaseInfo(key);
        }
    }
}
