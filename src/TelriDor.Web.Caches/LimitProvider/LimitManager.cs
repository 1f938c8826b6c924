/*
 * User-level cached provider under the limit cache name, so its data is cached per database and
 * user ID. On a miss it resolves an ILimitDataBaseProvider, returns its data and disposes the
 * wrapper. Its client cache key is Limit.
 */
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.FrameWorks.Dependency;

namespace TelriDor.Web.Caches.LimitProvider
{
	public class LimitManager : UserSettingProvider
	{
		public LimitManager(IIocManager ioc, ICacheManager _cacheManager, ICachesConfiguration _config):base(CacheConfigSettings.LimitSettingProvider_Name, ioc, _cacheManager, _config)
		{

		}

        public override object GetDataBase(ICachesConfiguration config)
        {
            using (var wrapper = iocManager.ResolveAsDisposable<ILimitDataBaseProvider>())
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
            return ClientCacheKeyItems.Limit.ToString();
        }
    }
}
