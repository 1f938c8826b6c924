/*
 * Factory whose load methods all do nothing; handler creation always returns a no-op handler
 * instead of null, which is where it differs from the real factory.
 */
using TelriDor.Web.Models.BaseInfoCache;


namespace TelriDor.Web.Config.BaseInfoCache
{
    public class NULlBaseInfoCacheFactory : IBaseInfoCacheFactory
    {
        public IBaseCacheHandler CreateCacheHandler(string cacheType)
        {
            return new NullBaseCacheHandler();
        }

        public void FullLoadTenantBaseInfoCache(BaseInfoCacheConfiguration fullArgs)
        {
        }

        public void RefreshPartCacheFromTable(BaseInfoCacheConfiguration arg, params BaseInfoCacheType[] baseInfoCacheTypes)
        {
        }

        public void FullRefreshCache(BaseInfoCacheConfiguration fullArgs)
        {
        }
    }
}
