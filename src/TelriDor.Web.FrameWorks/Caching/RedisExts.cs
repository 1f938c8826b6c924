/*
 * Caches in memory whether Redis caching is switched on. The config is read on first access, and
 * Clear makes the next access read it again.
 */
using Galbenia.Web.ApplicationConfig;

namespace TelriDor.Web.FrameWorks.Caching
{
    /// <summary>
    /// Redis 的使用状态，取自 SysConfig.RedisConfig；设置改动后 Clear，下次取用时重读
    /// </summary>
    public static class RedisExts
    {
        /// <summary>
        /// Null means the setting has not been read yet, or was reset by Clear.
        /// </summary>
        private static bool? isUseRedisCache;

        /// <summary>
        /// 是否启用 Redis 缓存(SysConfig.RedisConfig.UseRedis)
        /// </summary>
        public static bool IsUseRedisCache
        {
            get
            {
                if (!isUseRedisCache.HasValue)
                {
                    // Uses false when the setting is missing, so Redis stays off unless it is
                    // configured.
                    isUseRedisCache = GalbeniaConfig.GetConfig<bool>("SysConfig.RedisConfig.UseRedis", false);
                }
                return isUseRedisCache.Value;
            }
        }

        public static void Clear()
        {
            // Call this after the setting changes; otherwise the value read first is kept for the
            // life of the process.
            isUseRedisCache = null;
        }
    }
}
