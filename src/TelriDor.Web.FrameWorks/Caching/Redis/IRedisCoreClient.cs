using CSRedis;

namespace TelriDor.Web.FrameWorks.Caching.Redis
{
    /// <summary>
    /// The program's one Redis client.
    /// </summary>
    public interface IRedisCoreClient
    {
        CSRedisClient Client { get; }
    }
}
