using System;

namespace Galbenia.Web.Caches.Configuration
{
    /// <summary>
    /// The settings of the cache regions, by name, given before the regions are first used.
    /// </summary>
    public interface ICachingConfiguration
    {
        /// <param name="storeType">A CacheStoreType name.</param>
        void Configure(string cacheName, string storeType, Action<ICacheConfigurator> initAction);

        /// <summary>
        /// The settings given for the region, or null.
        /// </summary>
        ICacheConfigurator GetConfigurator(string cacheName);
    }
}
