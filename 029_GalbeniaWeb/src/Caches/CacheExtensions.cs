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
    }
}
