/*
 * Thin static wrapper over the process-wide MemoryCache.Default, keyed by string, with absolute
 * expiry set on insert.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;

namespace System
{
    /// <summary>
    /// 内存缓存工具类
    /// </summary>
    public static class MemoryCacheTools
    {
        private static readonly MemoryCache cache;

        static MemoryCacheTools()
        {
            cache = MemoryCache.Default;
        }

        public static void Remove(string key)
        {
            cache.Remove(key);
        }

        public static T Get<T>(string key, T defaultValue)
        {
            if (cache.Contains(key))
                return (T)cache.Get(key);

            return defaultValue;
        }

        public static void Set(string key, object item, TimeSpan absoluteExpiration)
        {
            if (item == null) return;
            // AddOrGetExisting keeps an entry already stored under the key, so Set neither
            // replaces nor extends it; null items are dropped before this call.
            cache.AddOrGetExisting(key, item, DateTime.Now.Add(absoluteExpiration));
        }

        public static T Get<T>(Func<KeyValuePair<string, object>, bool> predicate)
        {
            // Entries are scanned in cache order; if none matches, the default pair's null Value
            // is cast to T.
            return (T)(from c in (IEnumerable<KeyValuePair<string, object>>)cache where predicate(c) select c).FirstOrDefault().Value;
        }

        public static bool Contains(string key)
        {
            return cache.Contains(key);
        }
    }
}
