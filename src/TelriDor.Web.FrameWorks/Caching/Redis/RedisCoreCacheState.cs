using System;
using CSRedis;
using Galbenia.Web.ApplicationConfig;

namespace TelriDor.Web.FrameWorks.Caching.Redis
{
    /// <summary>
    /// The Redis client of the settings SysConfig.RedisConfig: ConnectionString, or when it is
    /// empty ServerURL with DatabaseId as the default database. Made on first use, once.
    /// </summary>
    public class RedisCoreCacheState : IRedisCoreClient, IRedisState
    {
        private readonly Lazy<CSRedisClient> client = new Lazy<CSRedisClient>(() => new CSRedisClient(GetConnectionString()));

        public CSRedisClient Client => client.Value;

        private static string GetConnectionString()
        {
            var connectionString = GalbeniaConfig.GetConfig<string>("SysConfig.RedisConfig.ConnectionString", "");
            if (!string.IsNullOrWhiteSpace(connectionString))
                return connectionString;
            return GalbeniaConfig.GetConfig<string>("SysConfig.RedisConfig.ServerURL", "127.0.0.1:6379") + ",defaultDatabase=" + GalbeniaConfig.GetConfig<string>("SysConfig.RedisConfig.DatabaseId", "0");
        }
    }
}
