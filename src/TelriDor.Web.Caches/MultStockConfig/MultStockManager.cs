/*
 * Tenant-level cached provider under the multi-stock cache name. On a miss it resolves an
 * IMultStockDataBaseProvider, returns its data for the current configuration and disposes the
 * wrapper afterward. Its client cache key is MulStock.
 */
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.FrameWorks.Dependency;

namespace TelriDor.Web.Caches.MultStockConfig
{
	public class MultStockManager : TenantSettingProvider
	{
		public MultStockManager(IIocManager ioc, ICacheManager cacheManager, ICachesConfiguration _config) : base(CacheConfigSettings.MultStockSettingProvider_Name, ioc,cacheManager, _config)
		{

		}

        public override object GetDataBase(ICachesConfiguration config)
        {
            using (var wrapper = iocManager.ResolveAsDisposable<IMultStockDataBaseProvider>())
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
            return ClientCacheKeyItems.MulStock.ToString();
        }
    }
}
