/*
 * Keeps copies of pager DataTables in a process-wide dictionary, keyed by SessionCacheManager's
 * key for the session and item. Each entry gets an absolute expiry fixed at write time from
 * SessionCacheManager.GetValidFor(). Reads hand back a fresh copy and drop the entry once it has
 * expired. Clear removes a session's entries by key prefix, and ClearAll empties the store.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Caches
{
    /// <summary>
    /// STAND-IN for the memcached server store of pager tables (no memcached client is served
    /// here): it keeps copies of the tables in this process's memory for as long as a memcached
    /// entry would live.
    /// </summary>
    internal sealed class MemcachedStore : CacheStoreBase
    {
        /// <summary>
        /// The dictionary is static, so every instance shares the same tables; Item2 is the time
        /// the entry stops being readable.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Tuple<DataTable, DateTime>> tables = new ConcurrentDictionary<string, Tuple<DataTable, DateTime>>();

        public MemcachedStore(bool isDebugging)
            : base(isDebugging)
        {
        }

        public bool Write(string sessionID, string itemID, DataTable table, Stopwatch watch)
        {
            // Storing a copy keeps later changes to the caller's table out of the cache. Writing
            // the same key again replaces the entry and restarts its lifetime.
            tables[Galbenia.Web.Script.SessionCacheManager.GetCacheKey(sessionID, itemID)] = Tuple.Create(table.Copy(), DateTime.Now.Add(Galbenia.Web.Script.SessionCacheManager.GetValidFor()));
            this.DebugInfo("写缓存：费时 {0:n0}毫秒，SessionID {1}，ItemID {2}", watch.ElapsedMilliseconds, sessionID, itemID);
            return true;
        }

        public DataTable Read(string sessionID, string itemID, Stopwatch watch)
        {
            string key = Galbenia.Web.Script.SessionCacheManager.GetCacheKey(sessionID, itemID);
            if (!tables.TryGetValue(key, out var entry))
                return null;
            // Expiry is only checked here, and reading does not extend it. An expired entry stays
            // in memory until it is read, removed or cleared.
            if (entry.Item2 <= DateTime.Now)
            {
                tables.TryRemove(key, out entry);
                return null;
            }
            // Each read returns an independent copy, so callers can change it freely.
            return entry.Item1.Copy();
        }

        public bool Exists(string sessionID, string itemID)
        {
            // Performs a full read, including the copy, and likewise removes an expired entry.
            return this.Read(sessionID, itemID, Stopwatch.StartNew()) != null;
        }

        public void Remove(string sessionID, string itemID)
        {
            tables.TryRemove(Galbenia.Web.Script.SessionCacheManager.GetCacheKey(sessionID, itemID), out var entry);
        }

        public void Clear(string sessionID)
        {
            // Every key that starts with the key built for an empty item ID is removed.
            string prefix = Galbenia.Web.Script.SessionCacheManager.GetCacheKey(sessionID, "");
            foreach (string key in tables.Keys)
            {
                if (key.StartsWith(prefix))
                    tables.TryRemove(key, out var entry);
            }
        }

        public void ClearAll()
        {
            tables.Clear();
        }
    }
}
