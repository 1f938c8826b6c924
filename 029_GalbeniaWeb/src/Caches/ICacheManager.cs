using System;
using System.Collections.Generic;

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

        /// <param name="defaultSlidingExpireTime">How long an unread value stays, unless Set says otherwise.</param>
        ICache GetCache(string name, string prefix, TimeSpan? defaultSlidingExpireTime);

        IReadOnlyList<ICache> GetAllCaches();
    }
}
