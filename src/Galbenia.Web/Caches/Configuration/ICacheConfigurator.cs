using System;

namespace Galbenia.Web.Caches.Configuration
{
    /// <summary>
    /// The settings of one cache region.
    /// </summary>
    public interface ICacheConfigurator
    {
        /// <summary>
        /// How long a value stays unread before it is dropped; null keeps it.
        /// </summary>
        TimeSpan? DefaultSlidingExpireTime { get; set; }
    }
}
