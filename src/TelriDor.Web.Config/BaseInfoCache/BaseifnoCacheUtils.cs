namespace TelriDor.Web.Config.BaseInfoCache
{
    /// <summary>
    /// 基本信息缓存刷新: refreshes the cached row of a base-info table after it changed
    /// </summary>
    public static class BaseifnoCacheUtils
    {
        public static void CacheRefreshAPI(CacheType cacheType, CacheMethod cacheMethod, int key)
        {
            if (cacheMethod == CacheMethod.InformedRefreshOneCacheHandle)
            {
                BaseInfoCacheSetting.SetCacheBaseInfo(cacheType.ToString(), key.ToString());
            }
        }
    }
}
