/*
 * Serializable data shapes for the caching layer. CacheDataBaseData is one cache definition: its
 * level, its key, the provider type CacheDefineManager resolves to load data, whether the data may
 * be sent to clients, and an optional filter type applied before sending. CacheDataResult pairs
 * loaded data with a Version timestamp taken when loading started. ClentCacheResultInfo gathers
 * many such results for one client reply, with both of its dictionaries keyed by cache name.
 */
using System;
using Galbenia;
namespace TelriDor.Web.Caches
{
    [Serializable]
    public class CacheDataBaseData
    {

        /// <summary>
        /// 缓存级别[ServerCacheLevel]
        /// </summary>
        public ServerCacheLevel Level { get; set; }

        /// <summary>
        /// 缓存键
        /// </summary>
        public string CacheKey { get; set; }

        /// <summary>
        /// 数据库数据
        /// </summary>
        public Type DataBaseProvider { get; set; }


        /// <summary>
        /// 写入到客户端的缓存[false禁用客户端缓存]
        /// </summary>
        public bool IsWriteClient { get; set; }

        /// <summary>
        /// 客户端过滤器
        /// </summary>
        public Type ClientFilterProvider { get; set; }

        /// <summary>
        /// Renders the definition through the ToJsonString extension, so the text form lists its
        /// properties.
        /// </summary>
        public override string ToString()
        {
            return this.ToJsonString();
        }
    }
    [Serializable]
    public class CacheDataResult<T> where T : class, new()
    {
        /// <summary>
        /// 数据版本
        /// </summary>
        public DateTime Version { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public T Data { get; set; }
    }
    [Serializable]
    public class CacheDataResult : CacheDataResult<object>
    {

    }
    [Serializable]
    public class ClentCacheResultInfo
    {
        /// <summary>
        /// 版本
        /// </summary>
        public System.Collections.Generic.IDictionary<string, DateTime> Version
        {
            get;
            set;
        }
        /// <summary>
        /// 数据
        /// </summary>
        public System.Collections.Generic.IDictionary<string, object> Data
        {
            get;
            set;
        }
    }
}
