using System;
using System.Collections.Generic;
using System.Linq;
using CSRedis;
using Galbenia.Web.ApplicationConfig;
using Newtonsoft.Json;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// Redis hashes of the base-info caches: each hash field holds one value as JSON, and batches
    /// are written in one command. Initialize opens the client when SysConfig.RedisConfig.UseRedis
    /// is on, on SysConfig.RedisConfig.ConnectionString, or when that is empty on ServerURL and
    /// DatabaseId (127.0.0.1:6379, database 0, when unset); without a client nothing is written and
    /// every read finds nothing.
    /// </summary>
    public static class RedisPipelineQueue
    {
        private static CSRedisClient client;

        public static void Initialize()
        {
            if (client != null || !TelriDor.Web.FrameWorks.Caching.RedisExts.IsUseRedisCache)
            {
                return;
            }
            var connectionString = GalbeniaConfig.GetConfig<string>("SysConfig.RedisConfig.ConnectionString", "");
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                connectionString = GalbeniaConfig.GetConfig<string>("SysConfig.RedisConfig.ServerURL", "127.0.0.1:6379")
                    + ",defaultDatabase=" + GalbeniaConfig.GetConfig<string>("SysConfig.RedisConfig.DatabaseId", "0");
            }
            client = new CSRedisClient(connectionString);
        }

        /// <summary>
        /// Whether the key (a whole hash) exists.
        /// </summary>
        public static bool Exists(string key)
        {
            return client != null && client.Exists(key);
        }

        public static void Add(string key, string field, object value)
        {
            client?.HSet(key, field, JsonConvert.SerializeObject(value));
        }

        public static void AddBatch(string key, IDictionary<string, object> values)
        {
            if (client == null || values == null || values.Count == 0)
            {
                return;
            }
            var keyValues = values.SelectMany(pair => new object[] { pair.Key, JsonConvert.SerializeObject(pair.Value) }).ToArray();
            client.HMSet(key, keyValues);
        }

        public static T HashGet<T>(string key, string field)
        {
            if (client == null)
            {
                return default(T);
            }
            var json = client.HGet(key, field);
            return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// The values of the fields in their order; a missing field gives the default value.
        /// </summary>
        public static T[] HMGet<T>(string key, IList<string> fields)
        {
            if (client == null || fields == null || fields.Count == 0)
            {
                return new T[0];
            }
            return client.HMGet(key, fields.ToArray())
                .Select(json => string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json))
                .ToArray();
        }
    }
}
