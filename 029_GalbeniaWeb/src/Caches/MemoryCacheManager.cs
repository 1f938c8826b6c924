using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Galbenia.Web.Caches
{
    /// <summary>
    /// Cache regions in this process's memory, one per name (the name ignores case).
    /// </summary>
    public class MemoryCacheManager : IMemoryCacheManager
    {
        private readonly ConcurrentDictionary<string, MemoryCacheRegion> caches = new ConcurrentDictionary<string, MemoryCacheRegion>(StringComparer.OrdinalIgnoreCase);

        public ICache GetCache(string name)
        {
            return this.GetCache(name, string.Empty, null);
        }

        public ICache GetCache(string name, string prefix)
        {
            return this.GetCache(name, prefix, null);
        }

        public ICache GetCache(string name, string prefix, TimeSpan? defaultSlidingExpireTime)
        {
            return this.caches.GetOrAdd(name + "|" + prefix, key => new MemoryCacheRegion(name, prefix, defaultSlidingExpireTime));
        }

        public IReadOnlyList<ICache> GetAllCaches()
        {
            return this.caches.Values.Cast<ICache>().ToList();
        }

        /// <summary>
        /// Empties every region.
        /// </summary>
        public void Dispose()
        {
            foreach (var cache in this.caches.Values)
                cache.Clear();
            this.caches.Clear();
        }
    }
}
