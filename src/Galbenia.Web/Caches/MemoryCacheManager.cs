/*
 * Hands out cache regions keyed by name and prefix, creating each one on first request. Its
 * default sliding expiry comes from an explicit configurator, or else from the configuration
 * registered for that name. GetAllCaches lists the regions created so far, and Dispose empties and
 * forgets them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Caches.Configuration;

namespace Galbenia.Web.Caches
{
    /// <summary>
    /// Cache regions in this process's memory, one per name (the name ignores case).
    /// </summary>
    public class MemoryCacheManager : IMemoryCacheManager
    {
        private readonly ICachingConfiguration configuration;

        /// <param name="configuration">The regions' settings by name (ICachingConfiguration.Configure).</param>
        public MemoryCacheManager(ICachingConfiguration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// Keys combine name and prefix and ignore case, so "Users" and "users" with the same
        /// prefix share one region.
        /// </summary>
        private readonly ConcurrentDictionary<string, MemoryCacheRegion> caches = new ConcurrentDictionary<string, MemoryCacheRegion>(StringComparer.OrdinalIgnoreCase);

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
            // Example: name "Users" and prefix "u:" give the key "Users|u:". The shorter overloads
            // pass an empty prefix and no configurator.
            return this.caches.GetOrAdd(name + "|" + prefix, key =>
            {
                // Settings are read only when the region is created; a configurator passed on a
                // later call for an existing region is ignored.
                var settings = configurator ?? this.configuration?.GetConfigurator(name);
                return new MemoryCacheRegion(name, prefix, settings?.DefaultSlidingExpireTime);
            });
        }

        public IReadOnlyList<ICache> GetAllCaches()
        {
            // This is a snapshot list, so regions added afterwards don't appear in it.
            return this.caches.Values.Cast<ICache>().ToList();
        }

        /// <summary>
        /// Empties every region.
        /// </summary>
        public void Dispose()
        {
            foreach (var cache in this.caches.Values)
                cache.Clear();
            // Regions handed out earlier stay usable but are no longer tracked; the next GetCache
            // for the same key builds a new empty region.
            this.caches.Clear();
        }
    }
}
