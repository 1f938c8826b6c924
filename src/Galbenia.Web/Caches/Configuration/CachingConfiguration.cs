/*
 * Keeps one configurator per cache name, ignoring case. Configure creates it on first use and lets
 * initAction change it, and GetConfigurator hands it to MemoryCacheManager when a region is first
 * created.
 */
using System;
using System.Collections.Concurrent;

namespace Galbenia.Web.Caches.Configuration
{
    public class CachingConfiguration : ICachingConfiguration
    {
        private readonly ConcurrentDictionary<string, ICacheConfigurator> configurators = new ConcurrentDictionary<string, ICacheConfigurator>(StringComparer.OrdinalIgnoreCase);

        public void Configure(string cacheName, string storeType, Action<ICacheConfigurator> initAction)
        {
            // Repeated calls for the same name, in any letter case, edit the same configurator, so
            // later settings overwrite earlier ones.
            var configurator = this.configurators.GetOrAdd(cacheName, name => new CacheConfigurator());
            initAction?.Invoke(configurator);
        }

        public ICacheConfigurator GetConfigurator(string cacheName)
        {
            // An unconfigured name gives null, which leaves a region without a default sliding
            // time.
            return this.configurators.TryGetValue(cacheName, out ICacheConfigurator configurator) ? configurator : null;
        }
    }
}
