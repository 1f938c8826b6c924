using System;
using System.Collections.Generic;
using Galbenia.Web.Caches.Configuration;

namespace Galbenia.Web.Caches
{
    /// <summary>
    /// Gives the cache region of a name (made on first use).
    /// </summary>
    public interface ICacheManager : IDisposable
    {
        ICache GetCache(string name);

        /// <param name="prefix">Put before each key of the region.</param>
        ICache GetCache(string name, string prefix);

        /// <param name="configurator">The region's settings, in place of those configured for its name.</param>
        ICache GetCache(string name, string prefix, ICacheConfigurator configurator);

        IReadOnlyList<ICache> GetAllCaches();
    }
}
