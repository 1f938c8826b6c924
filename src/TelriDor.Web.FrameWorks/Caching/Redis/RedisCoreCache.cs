/*
 * Named cache on Redis. Every key is prefixed with "Name:", so several caches can share one Redis
 * database. Values go through the serializer on the way in and out. Get reads the value first and
 * falls back to a factory, storing the factory's result. Clear and ExistsAllKey find this cache's
 * entries by the same prefix pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CSRedis;
using Galbenia.Web.Caches;

namespace TelriDor.Web.FrameWorks.Caching.Redis
{
    /// <summary>
    /// Redis 上的命名缓存(CSRedisCore): 键为 "缓存名:键", 值经 IRedisCacheSerializer 序列化
    /// </summary>
    public class RedisCoreCache : IRedisCache
    {
        /// <summary>
        /// The serializer is fixed at construction, so every read and write of this instance uses
        /// the same format.
        /// </summary>
        private readonly IRedisCacheSerializer serializer;

        public RedisCoreCache(string name, CSRedisClient client, IRedisCacheSerializer serializer = null)
        {
            Name = name;
            Client = client;
            // When no serializer is given, the type-tagged JSON format is used.
            this.serializer = serializer ?? new DefaultRedisCacheSerializer();
        }

        public string Name { get; private set; }

        /// <summary>
        /// Redis 客户端(批量写入时用其 StartPipe)
        /// </summary>
        public CSRedisClient Client { get; private set; }

        public CSRedisClient GetClient()
        {
            return Client;
        }

        /// <summary>
        /// 此缓存中的键在 Redis 中的名称
        /// </summary>
        public ICollection<string> ExistsAllKey
        {
            get
            {
                var prefix = GetLocalizedKey(string.Empty);
                // Strips the prefix so callers see their own key names: with Name "users", the
                // Redis key "users:42" comes back as "42".
                return Client.Keys(prefix + "*").Select(k => k.Substring(k.IndexOf(prefix, StringComparison.Ordinal) + prefix.Length)).ToList();
            }
        }

        public string GetLocalizedKey(string key)
        {
            return Name + ":" + key;
        }

        public string Serialize(object value, Type type)
        {
            return serializer.Serialize(value, type);
        }

        public object Deserialize(string value)
        {
            // Redis returns null for a missing key, so a missing entry becomes null without
            // calling the serializer.
            return value == null ? null : serializer.Deserialize(value);
        }

        /// <summary>
        /// A cache miss calls the factory. Its result is stored only when it is not null, so a
        /// factory that returns null runs again on every call.
        /// </summary>
        public object Get(string key, Func<object> factory)
        {
            var value = GetOrDefault(key);
            if (value == null)
            {
                value = factory();
                if (value != null)
                {
                    Set(key, value);
                }
            }
            return value;
        }

        public object GetOrDefault(string key)
        {
            return Deserialize(Client.Get(GetLocalizedKey(key)));
        }

        /// <summary>
        /// 存入键值; 过期时间取 absoluteExpireTime, 没有时取 slidingExpireTime, 都没有时不过期
        /// </summary>
        public void Set<T>(string key, T value, TimeSpan? slidingExpireTime = null, TimeSpan? absoluteExpireTime = null)
        {
            // An absolute expiry takes precedence over a sliding one. A sliding time is applied as
            // a fixed lifetime from this write; reads do not extend it.
            var expire = absoluteExpireTime ?? slidingExpireTime;
            // The expiry is truncated to whole seconds (90.9 s becomes 90). Passing -1 writes the
            // key with no expiry.
            Client.Set(GetLocalizedKey(key), Serialize(value, value?.GetType()), expire.HasValue ? (int)expire.Value.TotalSeconds : -1);
        }

        public void Remove(string key)
        {
            Client.Del(GetLocalizedKey(key));
        }

        public Task RemoveAsync(string key)
        {
            return Client.DelAsync(GetLocalizedKey(key));
        }

        public void Clear()
        {
            // Matches every key that starts with "Name:", so only this cache's entries are
            // deleted.
            var keys = Client.Keys(GetLocalizedKey("*"));
            // Del is called only when there are keys to delete.
            if (keys.Length > 0)
            {
                Client.Del(keys);
            }
        }
    }
}
