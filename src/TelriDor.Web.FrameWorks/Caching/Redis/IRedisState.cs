namespace TelriDor.Web.FrameWorks.Caching.Redis
{
    /// <summary>
    /// The state of the program's Redis connection (RedisCoreCacheState, which the web start registers under it).
    /// </summary>
    public interface IRedisState
    {
    }
}
