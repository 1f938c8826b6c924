/*
 * Resolves setting providers by name from the global IoC container and adds extension methods that
 * read a provider's cached data or version, with a fallback default. TenantGettings logs any
 * resolution failure and rethrows it as an EnCodeException. UserGettings instead falls back to a
 * NullUserSettingProvider when the container is absent or has no IUserSettingProvider
 * registration. Each GetValue or GetVersion call runs GetData once, so a cache miss triggers a
 * load from the database.
 */
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.Caches
{
	public static class CacheManagerCenter
	{
        public static ITenantSettingProvider TenantGettings(string cacheName)
        {
            var manager = Galbenia.Dependency.IocManager.Instance;
            try
            {
                return manager.Resolve<ITenantSettingProvider>(cacheName);
            }
            catch (Exception ex)
            {
                manager.Resolve<ILogger>().Error(ex);
                // The original exception reaches only the log; callers see just the provider name
                // in the message.
                throw new EnCodeException("ERROR", $"加载组件失败{cacheName}");
            }
        }
  



        /// <summary>
        /// 给对象获取配置key的值
        /// </summary>
        /// <param name="defaultValue">找不到值,返回的值</param>
        public static T GetValue<T>(this ITenantSettingProvider provider,T defaultValue)
        {
            if (provider == null)
            {
                return defaultValue;
            }
            var data = provider.GetData();
            if(data== null)
            {
                return defaultValue;
            }
            // The cast requires Data to be a T; a null Data returns null for reference types.
            return (T)data.Data;
        }

        /// <summary>
        /// 获取数据的当前版本
        /// </summary>
        public static DateTime GetVersion(this ITenantSettingProvider provider, DateTime defaultValue)
        {
            if (provider == null)
            {
                return defaultValue;
            }
            var data = provider.GetData();
            if (data == null)
            {
                return defaultValue;
            }
            // Version is the time the entry was loaded, so it changes only after an invalidated
            // entry is reloaded.
            return data.Version;
        }





        public static IUserSettingProvider UserGettings(string cacheName)
        {
            var manager = Galbenia.Dependency.IocManager.Instance;
            if (manager == null)
            {
                return new NullUserSettingProvider();
            }
            // The check is on the interface as a whole, not on the named registration for
            // cacheName.
            if (manager.IsRegistered<IUserSettingProvider>())
            {
                return manager.Resolve<IUserSettingProvider>(cacheName);
            }
            return new NullUserSettingProvider();
        }

        /// <summary>
        /// 给对象获取配置key的值
        /// </summary>
        /// <param name="defaultValue">找不到值,返回的值</param>
        public static T GetValue<T>(this IUserSettingProvider provider, T defaultValue)
        {
            if (provider == null)
            {
                return defaultValue;
            }
            var data = provider.GetData();
            if (data == null)
            {
                return defaultValue;
            }
            return (T)data.Data;
        }

        /// <summary>
        /// 获取数据的当前版本
        /// </summary>
        public static DateTime GetVersion(this IUserSettingProvider provider, DateTime defaultValue)
        {
            if (provider == null)
            {
                return defaultValue;
            }
            var data = provider.GetData();
            if (data == null)
            {
                return defaultValue;
            }
            return data.Version;
        }


    }
}
