/*
 * Contract for registering server caches. Each key is bound to an IDataBaseProvider type and a
 * ServerCacheLevel, and optionally to an IClientCacheFilter type and a flag for writing to the
 * client. Registrations are exposed as a concurrent dictionary keyed by cache name, together with
 * the IIocManager.
 */
using Galbenia.Dependency;
using System.Collections.Concurrent;

namespace TelriDor.Web.Caches
{
    public interface ICacheDefineConfiguration
    {
        /// <summary>
        /// 注册服务器版缓存
        /// </summary>
        /// <typeparam name="T">数据库操作IDataBaseProvider</typeparam>
        /// <param name="key">根据此缓存key取缓存</param>
        /// <param name="level">缓存提供者的级别</param>
        void Register<T>(string key, ServerCacheLevel level, bool isWriteClient = false)
            where T : class, IDataBaseProvider;

        /// <summary>
        /// 注册服务器版缓存
        /// </summary>
        /// <typeparam name="T">数据库操作IDataBaseProvider</typeparam>
        /// <typeparam name="TClientFilter">客户端缓存转换</typeparam>
        /// <param name="key">根据此缓存key取缓存,与IUserClientCacheConfiguration.ClientName()一一对应</param>
        /// <param name="level">缓存提供者的级别</param>
        void Register<T, TClientFilter>(string key, ServerCacheLevel level, bool isWriteClient = false)
            where T : class, IDataBaseProvider
            where TClientFilter : class, IClientCacheFilter;

        ConcurrentDictionary<string, CacheDataBaseData> CacheDataProvider { get; }
        IIocManager IocManager { get; }
    }
}
