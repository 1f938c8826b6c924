/*
 * Extension methods that fill an IIocManager with the framework's own services. Each service is
 * added only when nothing is registered for it yet, so an application that registers its own
 * implementation first keeps it. Both methods return the same manager, so calls can be chained.
 */
using Castle.MicroKernel.Registration;
using Galbenia.CalbeLix.Extensioins.PlugIn;
using Galbenia.Dependency;
using Galbenia.Web.Extensions;
using Galbenia.Web.Script;

namespace Galbenia.Web
{
    /// <summary>
    /// 框架服务在依赖注入容器中的注册
    /// </summary>
    public static class GalbeniaWebInstallerExtension
    {
        /// <summary>
        /// 注册框架本身的服务（插件模块管理器、对象转换服务、客户端日志记录器）
        /// </summary>
        public static IIocManager InstallGalbeniaWeb(this IIocManager ioc)
        {
            ioc.RegisterIfNot<IPlugInModuleManager, PlugInModuleManager>(DependencyLifeStyle.Singleton);
            ioc.RegisterIfNot<Galbenia.AutoMappers.ICreateMapper, Galbenia.AutoMappers.CreateMapper>(DependencyLifeStyle.Singleton);
            ioc.RegisterIfNot<Galbenia.AutoMappers.IGalbeniaObjectMapper, Galbenia.AutoMappers.GalbeniaObjectMapper>(DependencyLifeStyle.Singleton);
            ioc.RegisterIfNot<Galbenia.AutoMappers.ILoadAssemblyMapper, Galbenia.AutoMappers.LoadAssemblyMapper>(DependencyLifeStyle.Singleton);
            // Whether InstallGalbeniaWebExtensions runs depends only on IClientSpeedLogger already
            // being registered.
            if (!ioc.IsRegistered<Galbenia.Web.Extensions.Logging.IClientSpeedLogger>())
            {
                ioc.InstallGalbeniaWebExtensions();
            }
            return ioc;
        }

        /// <summary>
        /// 注册分页数据的缓存（NormalCacheManager）与内存缓存（MemoryCacheManager），已注册时不替换
        /// </summary>
        public static IIocManager InstallGalbeniaCacheService(this IIocManager ioc)
        {
            if (!ioc.IsRegistered<IPagerDataSourceCacheProvider>())
            {
                // Registered as a ready instance, so every resolve returns this one
                // NormalCacheManager.
                ioc.IocContainer.Register(Component.For<IPagerDataSourceCacheProvider>().Instance(new NormalCacheManager(false)));
            }
            if (!ioc.IsRegistered<Galbenia.Web.Caches.Configuration.ICachingConfiguration>())
            {
                // The configuration must exist before the memory cache manager is built below,
                // because its constructor gets the configuration by resolving
                // ICachingConfiguration. That is either this instance or one registered earlier.
                ioc.IocContainer.Register(Component.For<Galbenia.Web.Caches.Configuration.ICachingConfiguration>().Instance(new Galbenia.Web.Caches.Configuration.CachingConfiguration()));
            }
            if (!ioc.IsRegistered<Galbenia.Web.Caches.IMemoryCacheManager>())
            {
                var memoryCaches = new Galbenia.Web.Caches.MemoryCacheManager(ioc.Resolve<Galbenia.Web.Caches.Configuration.ICachingConfiguration>());
                ioc.IocContainer.Register(Component.For<Galbenia.Web.Caches.IMemoryCacheManager>().Instance(memoryCaches));
                // The same MemoryCacheManager object also serves as ICacheManager under the given
                // name, so both interfaces resolve to one object. This happens only when no
                // ICacheManager exists, and only when IMemoryCacheManager was registered by this
                // method.
                if (!ioc.IsRegistered<Galbenia.Web.Caches.ICacheManager>())
                {
                    ioc.IocContainer.Register(Component.For<Galbenia.Web.Caches.ICacheManager>().Instance(memoryCaches).Named("Galbenia.Web.Caches.MemoryCacheManager.ICacheManager"));
                }
            }
            return ioc;
        }
    }
}
