/*
 * Exposes employee base info through static methods that forward to one shared EtypeBaseInfoCache
 * held in a settable static property. That property must be assigned before any method here is
 * called, or the forwarded call throws NullReferenceException. Each method first screens out null
 * or empty arguments, and for those it does nothing or returns null without touching the cache.
 */
namespace TelriDor.Web.Config.BaseInfoCache.Etype
{
    /// <summary>
    /// 雇员基础信息配置器
    /// </summary>
    public static class EtypeBaseInfoSetting
    {
        #region 属性

        /// <summary>
        /// 雇员基础信息缓存
        /// </summary>
        public static EtypeBaseInfoCache _etypeBaseInfoCache { get; set; }

        #endregion 属性

        #region 方法

        /// <summary>
        /// 设置雇员基础信息的缓存
        /// </summary>
        ///
        /// <param name="key">键值(只有唯一匹配的键)</param>
        ///
        /// <returns>无返回值</returns>
        public static void SetCacheBaseInfo(string key)
        {
            if (string.IsNullOrEmpty(key))
                return;

            // The row that CacheBaseInfo fetches and caches is discarded here, so callers read it
            // back through GetValue.
            _etypeBaseInfoCache.CacheBaseInfo(key);
        }

        /// <summary>
        /// 获取基础信息通过唯一的键和基础信息的字段名称
        /// </summary>
        ///
        /// <param name="key">键值</param>
        /// <param name="datafield">字段名称</param>
        ///
        /// <returns>object</returns>
        public static object GetValue(string key, string datafield)
        {
            object val = null;
            // Both arguments must be non-empty; otherwise val stays null and is returned without a
            // cache lookup.
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(datafield))
            {
                // The field name is lowercased, so "Name" and "name" reach the cache as the same
                // field.
                val = _etypeBaseInfoCache.GetValue(key, datafield.ToLower());
            }
            return val;
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        ///
        /// <param name="key">键值(只有唯一匹配的键)</param>
        ///
        /// <returns>无返回值</returns>
        public static void ClearBaseInfo(string key)
        {
            if (!string.IsNullOrEmpty(key))
                _etypeBaseInfoCache.ClearBaseInfo(key);
        }

        #endregion 方法
    }
}
