/*
 * Settings for one named cache; a null DefaultSlidingExpireTime gives its entries no default
 * sliding expiry.
 */
using System;

namespace Galbenia.Web.Caches.Configuration
{
    public class CacheConfigurator : ICacheConfigurator
    {
        public TimeSpan? DefaultSlidingExpireTime { get; set; }
    }
}
