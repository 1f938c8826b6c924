/*
 * Contract for turning cache values into text and back; the Redis cache stores only the text this
 * produces.
 */
using System;

namespace TelriDor.Web.FrameWorks.Caching.Redis
{
    /// <summary>
    /// Redis 缓存值的序列化
    /// </summary>
    public interface IRedisCacheSerializer
    {
        string Serialize(object value, Type type);

        object Deserialize(string objbyte);
    }
}
