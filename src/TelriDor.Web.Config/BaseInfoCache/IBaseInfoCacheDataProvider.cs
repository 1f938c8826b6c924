/*
 * Defines enums that name cache operations and cache types, and a provider contract that returns
 * cache data either all at once or for one key.
 */
namespace TelriDor.Web.Config.BaseInfoCache
{
    public enum CacheMethod
    {
        InformedRefreshOneCacheHandle,
        InformedRefreshPartCacheHandle,
        InformedRefreshAllCacheHandle,
        InformedClearOneCacheHandle,
    }

    public enum CacheType
    {
        bas_ptype,
        bas_btype
    }

    public interface IBaseInfoCacheDataProvider
    {
        object CacheAllBaseInfo();
        object CacheBaseInfo(string key);
    }
}
