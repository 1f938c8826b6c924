/*
 * Exposes static helpers over one shared KtypeBaseInfoCache, not one per account. That cache must
 * be assigned to the property before any helper is called.
 */
using TelriDor.Web;
using System;

namespace TelriDor.Web.Config.BaseInfoCache.Ktype
{
    public static class KtypeBaseInfoSetting
    {
        /// <summary>
        /// 存储仓库基本信息的缓存
        /// </summary>
        public static KtypeBaseInfoCache _ktypeBaseInfoCache { get; set; }
      
        /// <summary>
        /// 执行一次，添加缓存，第一次用
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static void SetCacheBaseInfo(string key)
        {
            // A null or empty key is ignored; otherwise the cache is used directly, so an
            // unassigned property throws NullReferenceException.
            if (!string.IsNullOrEmpty(key))
            {
                _ktypeBaseInfoCache.CacheBaseInfo(key);
            }
        }
        /// <summary>
        /// 获取不同登录账套设置的字段缓存值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="datafield"></param>
        /// <returns></returns>
        public static object GetValue(string key, string datafield)
        {
            object result = null;
            // Returns null when either argument is empty; there is no database fallback here.
            if(!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(datafield))
            {
                result = _ktypeBaseInfoCache.GetValue(key,datafield.ToLower());
            }
            return result;
        }
        /// <summary>
        /// 清除key的相关缓存
        /// </summary>
        /// <param name="key"></param>
        public static void ClearBaseInfo(string key)
        {
            if(!string.IsNullOrEmpty(key))
            {
                // Only non-empty keys are removed, through the cache's unawaited RemoveAsync.
                _ktypeBaseInfoCache.ClearBaseInfo(key);
            }
        }
    }
}
