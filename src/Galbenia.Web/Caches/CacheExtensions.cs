using System;

namespace Galbenia.Web.Caches
{
    /// <summary>
    /// ICache reads whose factory takes the key it loads.
    /// </summary>
    public static class CacheExtensions
    {
        /// <summary>
        /// The value under key; when there is none, factory(key)'s value (kept unless null).
        /// </summary>
        public static object Get(this ICache cache, string key, Func<string, object> factory)
        {
            return cache.Get(key, () => factory(key));
        }

        /// <summary>
        /// Empties the region of that name.
        /// </summary>
        public static void Remove(this ICacheManager cacheManager, string name)
        {
            cacheManager.GetCache(name).Clear();
        }

        /// <summary>
        /// Empties every region whose name starts with prefix (ignoring case, as region names do).
        /// </summary>
        public static void ClearStartsWith(this ICacheManager cacheManager, string prefix)
        {
            foreach (var cache in cacheManager.GetAllCaches())
            {
                if (cache.Name != null && cache.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    cache.Clear();
            }
        }
    }
}
