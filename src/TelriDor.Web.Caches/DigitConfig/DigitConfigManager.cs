/*
 * Tenant-level cached provider under the digit config cache name. On a cache miss it resolves an
 * IDigitConfigDataBaseProvider, returns that provider's data for the current configuration and
 * disposes the resolved wrapper afterward. Its client cache key is the Digit item.
 */
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.FrameWorks.Dependency;

namespace TelriDor.Web.Caches.DigitConfig
{
	public class DigitConfigManager : TenantSettingProvider
	{
        public DigitConfigManager(IIocManager ioc, ICacheManager _cacheManager, ICachesConfiguration _config) :base(CacheConfigSettings.DigitConfigSettingProvider_Name, ioc, _cacheManager ,_config)
        {

        }

        public override object GetDataBase(ICachesConfiguration config)
        {
            using (var wrapper = iocManager.ResolveAsDisposable<IDigitConfigDataBaseProvider>())
            {
                if (wrapper.Object == null)
                {
                    // With no implementation registered, GetData yields null instead of a cached
                    // result.
                    return null;
                }
                return wrapper.Object.GetData(config);
            }
        }

        public override string ClientCacheKey()
        {
            return ClientCacheKeyItems.Digit.ToString();
        }
    }
}
