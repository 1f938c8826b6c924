/*
 * Records each cache key's settings and registers the providers that serve that key in the IoC
 * container. A key passed to Register is first stored in CacheDataProvider. Providers are then
 * registered under names derived from the key, so a later resolve by name finds them. For example,
 * the key "Goods" gives "GoodsDataBaseProvider" and "GoodsClientFilter". A key can be registered
 * only once. A second registration of the same key throws, whichever overload made the first one.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using Galbenia.Dependency;
using Castle.MicroKernel.Registration;

namespace TelriDor.Web.Caches
{
    public class CacheDefineConfiguration : ICacheDefineConfiguration
    {
        public IIocManager IocManager { get; private set; }

        /// <summary>
        /// Holds the settings for each registered cache key. The key is stored exactly as passed,
        /// so two keys that differ only in case count as different keys.
        /// </summary>
        public ConcurrentDictionary<string, CacheDataBaseData> CacheDataProvider { get; private set; }
        public CacheDefineConfiguration(IIocManager ioc)
        {
            IocManager = ioc;
            CacheDataProvider = new ConcurrentDictionary<string, CacheDataBaseData>();
        }
        /// <summary>
        /// 转换为服务器端缓存DataBaseProvider提供器的名称Key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private string ServerCacheProviderName(string key)
        {
            // The result must match the name used when the server provider is resolved from the
            // container.
            return string.Format("{0}DataBaseProvider", key);
        }
        /// <summary>
        /// 转换为客户端缓存DataFilter提供器的名称Key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private string ClientCacheProviderName(string key)
        {
            return string.Format("{0}ClientFilter", key);
        }

        /// <summary>
        /// 注册服务器端缓存DataBaseProvider、客户端缓存DataFilter
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TFilter"></typeparam>
        /// <param name="key"></param>
        /// <param name="level"></param>
        /// <param name="isWriteClient"></param>
        public void Register<T, TFilter>(string key, ServerCacheLevel level, bool isWriteClient = false)
            where T : class,IDataBaseProvider
            where TFilter : class , IClientCacheFilter
        {
            // The check and the later TryAdd are separate steps. If another thread adds the same
            // key between them, TryAdd returns false, and this call registers nothing and throws
            // nothing.
            if (CacheDataProvider.ContainsKey(key))
            {
                throw new FatalException("执行方法CacheDataBaseConfiguration.Register时，键值已经存在");
            }

            CacheDataBaseData redataBaseData = new CacheDataBaseData();
            redataBaseData.CacheKey = key;
            redataBaseData.Level = level;
            redataBaseData.DataBaseProvider = typeof(T);
            // ClientFilterProvider is recorded only when isWriteClient is true. Even so, the
            // filter type is registered in the container below in both cases.
            if (isWriteClient)
            {
                redataBaseData.IsWriteClient = isWriteClient;
                redataBaseData.ClientFilterProvider = typeof(TFilter);
            }

            string serverCacheKey = ServerCacheProviderName(key);   
            string clientCacheKey = ClientCacheProviderName(key);
            
            // Components are registered only after the dictionary entry is added. This means two
            // racing calls for one key cannot both register components under the same names.
            if (CacheDataProvider.TryAdd(key, redataBaseData))
            {
                // Each component is exposed both as its interface and as its concrete type, under
                // the derived name, and is kept as a single shared instance.
                IocManager.IocContainer.Register(
                   Component.For<IDataBaseProvider, T>().Named(serverCacheKey).LifestyleSingleton(),
                   Component.For<IClientCacheFilter, TFilter>().Named(clientCacheKey).LifestyleSingleton()
                );
            }
        }

        /// <summary>
        /// 注册服务器端缓存
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="level"></param>
        /// <param name="isWriteClient"></param>
        public void Register<T>(string key, ServerCacheLevel level, bool isWriteClient = false)
            where T : class,IDataBaseProvider
        {
            if (CacheDataProvider.ContainsKey(key))
            {
                throw new FatalException("执行方法CacheDataBaseConfiguration.Register时，键值已经存在");
            }

            CacheDataBaseData redataBaseData = new CacheDataBaseData();
            redataBaseData.CacheKey = key;
            redataBaseData.Level = level;
            redataBaseData.DataBaseProvider = typeof(T);
            redataBaseData.IsWriteClient = isWriteClient;

            string serverCacheKey = ServerCacheProviderName(key);
            if (CacheDataProvider.TryAdd(key, redataBaseData))
            {
                // Unlike the two-type overload, this sets no lifestyle, so the container's default
                // lifestyle applies. No client filter is registered, even when isWriteClient is
                // true.
                IocManager.IocContainer.Register(Component.For<IDataBaseProvider, T>().Named(serverCacheKey));
            }
        }

       
    }
}
