/*
 * Backs old-style Cache calls with one static MemoryCache, so every Cache instance, including each
 * one an HttpContext creates, reads and writes the same entries. An Insert replaces any entry
 * under the same key, and enumeration copies the live entries into a Hashtable first.
 */
using Microsoft.Extensions.Caching.Memory;

namespace System.Web.Caching
{
    /// <summary>
    /// 旧版 ASP.NET 的应用缓存（本进程内存）
    /// </summary>
    public class Cache
    {
        private static readonly MemoryCache memoryCache = new MemoryCache(new MemoryCacheOptions());

        public object Get(string key)
        {
            return memoryCache.Get(key);
        }

        public void Insert(string key, object value)
        {
            // The entry gets no expiry, so it stays until Remove or another Insert under its key.
            memoryCache.Set(key, value);
        }

        /// <summary>
        /// absoluteExpiration 为 DateTime.MaxValue 或 slidingExpiration 为 TimeSpan.Zero 时不按该方式过期；dependencies 不支持，应为 null
        /// </summary>
        public void Insert(string key, object value, object dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration)
        {
            var options = new MemoryCacheEntryOptions();
            if (absoluteExpiration != DateTime.MaxValue)
            {
                // A DateTimeOffset made from a DateTime takes the local offset unless the Kind is
                // Utc.
                options.AbsoluteExpiration = new DateTimeOffset(absoluteExpiration);
            }
            // Zero and negative spans both leave sliding expiry off.
            if (slidingExpiration > TimeSpan.Zero)
            {
                options.SlidingExpiration = slidingExpiration;
            }
            memoryCache.Set(key, value, options);
        }

        /// <summary>
        /// The entries as DictionaryEntry (key, value), as foreach reads them.
        /// </summary>
        public System.Collections.IDictionaryEnumerator GetEnumerator()
        {
            var entries = new System.Collections.Hashtable();
            foreach (object key in memoryCache.Keys)
            {
                // A key that expires between listing and reading is skipped, so the snapshot holds
                // only live entries.
                if (memoryCache.TryGetValue(key, out object value))
                {
                    entries[key] = value;
                }
            }
            return entries.GetEnumerator();
        }

        public object Remove(string key)
        {
            // Gives null when the key is absent.
            object value = memoryCache.Get(key);
            memoryCache.Remove(key);
            return value;
        }
    }
}
