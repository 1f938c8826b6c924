/*
 * Stores paging data-source objects per session, using named caches from an injected cache
 * manager. Each session gets its own cache, named "GalbeniaCache_" plus the session ID, and
 * entries in it are keyed by session ID and item ID. Add writes an entry and records a composite
 * tracking string in an in-memory list. Remove and Clear delete from both the cache and that list,
 * while ClearAll empties every session cache by name prefix. Get reads an entry back from the
 * session's cache.
 */
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Caches;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.Caches
{
    public class GalbeniaDataCacheProvider : IPagerDataSourceCacheProvider
    {
        /// <summary>
        /// Taken from IocInstance.Log in the constructor and used only for debug traces.
        /// </summary>
        ILogger logger;
        private ICacheManager CacheMager;
        public GalbeniaDataCacheProvider(ICacheManager cacheManager)
        {
            CacheMager = cacheManager;
            logger = IocInstance.Log;
        }

        /// <summary>
        /// Every per-session cache name and every tracking string begins with this prefix, which
        /// lets Clear and ClearAll match them by prefix.
        /// </summary>
        const string cacheName = "GalbeniaCache";

        /// <summary>
        /// 根据sessonID创建一个缓存
        /// </summary>
        /// <param name="sessonID"></param>
        /// <returns></returns>
        private string GetCacheName(string sessonID)
        {
            // For session "abc" this gives "GalbeniaCache_abc".
            return string.Format("{0}_{1}", cacheName, sessonID);
        }

        /// <summary>
        /// 定义缓存的key
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="itemID"></param>
        /// <returns></returns>
        private string GetKey(string sessionID, string itemID)
        {
            // For session "abc" and item "grid1" the key is "abc_grid1"; it is stored inside the
            // cache named "GalbeniaCache_abc".
            return string.Format("{0}_{1}", sessionID, itemID);
        }
        /// <summary>
        /// Clear scans these keys and removes the ones that start with the session ID plus "_".
        /// </summary>
        public Dictionary<string, object> _caches = new Dictionary<string, object>();



        /// <summary>
        /// 缓存key
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="itemID"></param>
        /// <returns></returns>
        private string GetItemList(string sessionID, string itemID)
        {
            // For session "abc" and item "grid1" this gives "GalbeniaCache_abc_grid1", the form
            // Clear later matches with the prefix "GalbeniaCache_abc_".
            return string.Format("{0}_{1}_{2}", cacheName, sessionID, itemID);
        }

        /// <summary>
        /// 存储哪些key被创建了
        /// </summary>
        IList<string> cacheKeyItems = new List<string>();
        /// <summary>
        /// 添加一个item
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="itemID"></param>
        /// <param name="data"></param>
        public void Add(string sessionID, string itemID, object data)
        {
            var cache = GetCacheName(sessionID);
            var key = GetKey(sessionID, itemID);
            string itemKeyList = GetItemList(sessionID, itemID);
            logger.DebugFormat("缓存Add---sessionID：{0}，itemID：{1},key：{2}", sessionID, itemID, key);
            // The Contains check stops repeated Adds of the same item from duplicating the
            // tracking string, while the Set below still overwrites the stored value.
            if (!cacheKeyItems.Contains(itemKeyList))
            {
                cacheKeyItems.Add(itemKeyList);
            }
            // The two trailing arguments are null, and the inline note marks them as the expiry
            // time.
            CacheMager.GetCache(cache).Set<object>(key, data, null, null);//到期时间
        }

        /// <summary>
        /// 清除一个会话的缓存
        /// </summary>
        /// <param name="sessionID"></param>
        public void Clear(string sessionID)
        {
            var cache = GetCacheName(sessionID);
            // Drops the whole named cache for the session rather than deleting its keys one by
            // one.
            CacheMager.Remove(cache);
            // The trailing underscore keeps session "ab" from matching session "abc", because
            // "GalbeniaCache_ab_" is not a prefix of "GalbeniaCache_abc_x".
            var itemPrefix = cache + "_";
            // ToList takes a snapshot of the matches first, since removing from a List while the
            // Where query enumerates it throws.
            foreach (var itemKey in cacheKeyItems.Where(k => k.StartsWith(itemPrefix)).ToList())
            {
                cacheKeyItems.Remove(itemKey);
            }
            logger.DebugFormat("缓存Clear--- BEGIN");
            // Takes a snapshot of the keys for the same reason, because a Dictionary can't be
            // modified while its keys are being enumerated.
            foreach (var _cache in _caches.Keys.ToList())
            {
                if (_cache.StartsWith(sessionID + "_"))
                {
                    logger.DebugFormat("缓存Clear---sessionID：{0}，key：{1}", sessionID, _cache);
                    _caches.Remove(_cache);
                }
            }
        }

        /// <summary>
        /// 清空所有缓存
        /// </summary>
        public void ClearAll()
        {
            logger.DebugFormat("缓存ClearAll");
            CacheMager.GetAllCaches();
            // Every per-session cache name begins with "GalbeniaCache", so a prefix match clears all
            // sessions at once.
            CacheMager.ClearStartsWith(cacheName);
            // Empties the tracking list to match the caches just cleared.
            cacheKeyItems.Clear();
        }

        /// <summary>
        /// 获取
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="itemID"></param>
        /// <returns></returns>
        public object Get(string sessionID, string itemID)
        {
            var cache = GetCacheName(sessionID);
            var key = GetKey(sessionID, itemID);
            logger.DebugFormat("缓存Get---sessionID：{0}，itemID：{1},key：{2}", sessionID, itemID, key);
            // The fallback factory only ever produces null, so any value it supplies for a key is
            // null.
            return CacheMager.GetCache(cache).Get(
                key, () => { object v = null; return v; });
        }

        /// <summary>
        /// 移除
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="itemID"></param>
        public void Remove(string sessionID, string itemID)
        {
            var cache = GetCacheName(sessionID);
            var key = GetKey(sessionID, itemID);
            logger.DebugFormat("缓存Remove---sessionID：{0}，itemID：{1},key：{2}", sessionID, itemID, key);
            CacheMager.GetCache(cache).Remove(key);
            // Also drops the tracking string; List.Remove just returns false when the string is
            // absent.
            cacheKeyItems.Remove(GetItemList(sessionID, itemID));
        }

        public DateTime Version()
        {
            // Returns the current local time, so each call yields a new value.
            return DateTime.Now;
        }
    }
}
