/*
 * Carries the inputs for attaching cached base data: the cache type, the key column, the key
 * values to look up and the extra columns to return. An extension method copies the whole
 * parameter set.
 */
using TelriDor.Web.Models.BaseInfoCache;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TelriDor.Web.Config.BaseInfoCache
{
    /// <summary>
    /// 引用缓存基础信息参数
    /// </summary>
    public class BaseInfoCacheExpanedParams
    {
        public BaseInfoCacheConfiguration InfoCacheConfiguration { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 主键
        /// </summary>
        public string PrimaryKeyName { get; set; }

        /// <summary>
        /// 主键值
        /// </summary>
        public IList<string> QueryPrimaryValues { get; set; }


        /// <summary>
        /// 扩展列
        /// </summary>
        public IList<string> ExpandColumn { get; set; }


    }

    public static class BaseInfoCacheExpanedParamsExtenstions
    {
        public static BaseInfoCacheExpanedParams DeepClone(this BaseInfoCacheExpanedParams baseInfoCacheExpanedParams)
        {
            // The copy comes from a JSON string round trip, so it holds only what that conversion
            // writes out and reads back.
            return baseInfoCacheExpanedParams.ToJsonString().ToObject<BaseInfoCacheExpanedParams>();
        }
    }
}
