/*
 * Tenant-level cached provider under the price-track cache name. On a miss it resolves an
 * IPriceTrackDataBaseProvider, returns its data for the current configuration and disposes the
 * wrapper afterward. Its client cache key is PriceTrack.
 */
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.FrameWorks.Dependency;

namespace TelriDor.Web.Caches.PriceTrackProvider
{
	public class PriceTrackManager : TenantSettingProvider
	{
		public PriceTrackManager(IIocManager ioc, ICacheManager cacheManager, ICachesConfiguration _config) : base(CacheConfigSettings.PriceTrackSettingProvider_Name, ioc,cacheManager, _config)
		{
		}

        public override object GetDataBase(ICachesConfiguration config)
        {
            using (var wrapper = iocManager.ResolveAsDisposable<IPriceTrackDataBaseProvider>())
            {
                if (wrapper.Object == null)
                {
                    return null;
                }
                return wrapper.Object.GetData(config);
            }
        }

        public override string ClientCacheKey()
        {
            return ClientCacheKeyItems.PriceTrack.ToString();
        }
    }
}
