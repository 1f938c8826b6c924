/*
 * Returns ClientCacheManager's map of client cache keys to version timestamps, substituting an
 * empty dictionary when it has none, so callers never receive null.
 */
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks.Caching;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Caches
{
    /// <summary>
    /// cache的版本号 服务端控制
    /// </summary>
    public class ClientCacheVersionManager : ICacheVersionManager
    {
        public IDictionary<string, DateTime> GetCacheVersion()
        {
            return ClientCacheManager.GetCacheVersion() ?? new Dictionary<string, DateTime>();
        }

    }
}
