/*
 * User-level provider for user info, cached per database and user ID. On a miss it resolves an
 * IUserInfoDataBaseProvider, returns its data for the current configuration and disposes the
 * wrapper afterward. Its client cache key is UserInfo.
 */
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.FrameWorks.Dependency;
using System;

namespace TelriDor.Web.Caches.UserInfoProvider
{
    public class UserInfoManager : UserSettingProvider
	{
        public UserInfoManager(IIocManager ioc, ICacheManager _cacheManager, ICachesConfiguration _config):base(CacheConfigSettings.UserInfoSettingProvider_Name, ioc, _cacheManager, _config)
        {

        }

        public override object GetDataBase(ICachesConfiguration config)
        {
            using (var wrapper = iocManager.ResolveAsDisposable<IUserInfoDataBaseProvider>())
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
            return ClientCacheKeyItems.UserInfo.ToString();
        }
    }
}
