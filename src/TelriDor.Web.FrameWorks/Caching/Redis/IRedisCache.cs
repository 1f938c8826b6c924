using Galbenia.Web.Caches;

namespace TelriDor.Web.FrameWorks.Caching.Redis
{
    /// <summary>
    /// A cache region kept in Redis.
    /// </summary>
    public interface IRedisCache : ICache
    {
    }
}
