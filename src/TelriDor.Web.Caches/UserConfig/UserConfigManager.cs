/*
 * Tenant-level provider for user config, cached in memory and keyed by DB name rather than by
 * user. On a miss it resolves an IUserConfigDataBaseProvider, returns its data and disposes the
 * wrapper. Its client cache key is UserConfig.
 */
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.FrameWorks.Dependency;


namespace TelriDor.Web.Caches.UserConfig
{
	public class UserConfigManager : MemoryTenantSettingProvider
	{
        public UserConfigManager( IIocManager ioc, ICachesConfiguration _config) : base(CacheConfigSettings.UserConfigSettingProvider_CacheName, ioc,_config)
        {
        }

        public override object GetDataBase(ICachesConfiguration config)
        {
            using (var wrapper = iocManager.ResolveAsDisposable<IUserConfigDataBaseProvider>())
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
            return ClientCacheKeyItems.UserConfig.ToString();
        }
    }
}
