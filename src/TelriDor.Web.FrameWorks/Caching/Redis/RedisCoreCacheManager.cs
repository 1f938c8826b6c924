using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Caches;
using Galbenia.Web.Caches.Configuration;

namespace TelriDor.Web.FrameWorks.Caching.Redis
{
    /// <summary>
    /// The cache regions kept in Redis, one RedisCoreCache a name and prefix, on the program's Redis client
    /// (the name ignores case; a prefix goes before the name, so that its keys stand apart). Values
    /// expire only as each Set asks.
    /// </summary>
    public class RedisCoreCacheManager : IRedisCacheManager
    {
        private readonly IRedisCoreClient client;
        private readonly IRedisCacheSerializer serializer;
        private readonly ConcurrentDictionary<string, RedisCoreCache> caches = new ConcurrentDictionary<string, RedisCoreCache>(StringComparer.OrdinalIgnoreCase);

        public RedisCoreCacheManager(IRedisCoreClient client, IRedisCacheSerializer serializer)
        {
            this.client = client;
            this.serializer = serializer;
        }

        public ICache GetCache(string name)
        {
            return this.GetCache(name, string.Empty, null);
        }

        public ICache GetCache(string name, string prefix)
        {
            return this.GetCache(name, prefix, null);
        }

        public ICache GetCache(string name, string prefix, ICacheConfigurator configurator)
        {
            return this.caches.GetOrAdd((prefix ?? string.Empty) + name, key => new RedisCoreCache(key, this.client.Client, this.serializer));
        }

        public IReadOnlyList<ICache> GetAllCaches()
        {
            return this.caches.Values.Cast<ICache>().ToList();
        }

        /// <summary>
        /// Empties every region in Redis.
        /// </summary>
        public void Dispose()
        {
            foreach (var cache in this.caches.Values)
                cache.Clear();
            this.caches.Clear();
        }
    }
}
