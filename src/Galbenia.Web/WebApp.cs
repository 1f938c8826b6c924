/*
 * Static access to configuration, options and services outside constructor injection. GetService
 * picks a provider through GetServiceProvider: the root for singletons, the request's container
 * during a request, and otherwise a new scope or provider kept in UnmanagedObjects. CatchOrDefault
 * turns failures in the Configuration and HttpContext getters into defaults.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Galbenia.Web.Configuration;
using Galbenia.Web.Options;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Galbenia.Web;

public static class WebApp
{
    /// <summary>
    /// Each read calls Reload on the captured configuration; if that throws, an empty configuration
    /// built fresh is returned.
    /// </summary>
    public static IConfiguration Configuration => CatchOrDefault(()=> InternalApp.Configuration.Reload(), new ConfigurationBuilder().Build());

    public static IServiceProvider RootServices => InternalApp.RootServices;

    /// <summary>
    /// Scopes and providers created by GetServiceProvider are added here, and this class never
    /// disposes them.
    /// </summary>
    public readonly static ConcurrentBag<IDisposable> UnmanagedObjects = new();

    public static HttpContext HttpContext => CatchOrDefault(() => RootServices?.GetService<IHttpContextAccessor>()?.HttpContext);

    /// <summary>
    /// 替换IConfiguration中的Get方法
    /// </summary>
    /// <typeparam name="TOptions"></typeparam>
    /// <param name="path"></param>
    /// <param name="loadPostConfigure"></param>
    /// <returns></returns>
    public static TOptions GetConfig<TOptions>(string path, bool loadPostConfigure = false)
    {
        var val = Configuration.GetSection(path).Get<TOptions>();
        if (loadPostConfigure && typeof(IConfigurableOptions).IsAssignableFrom(typeof(TOptions)))
        {
            var postConfigureMethod = typeof(TOptions).GetMethod(nameof(IConfigurableOptions<IConfigurableOptions>.PostConfigure));
            if (postConfigureMethod is not null)
            {
                // A missing section binds to null, so an instance is created for PostConfigure to
                // fill. Unlike registration, it receives the whole configuration and not the
                // section.
                val ??= Activator.CreateInstance<TOptions>();
                postConfigureMethod.Invoke(val, new object[] { val, Configuration });
            }
        }
        return val;
    }

    /// <summary>
    /// 替换IOptions
    /// </summary>
    /// <typeparam name="TOptions"></typeparam>
    /// <param name="serviceProvider"></param>
    /// <returns></returns>
    public static TOptions GetOptions<TOptions>(IServiceProvider serviceProvider = null)
        where TOptions : class, new()
    {
        // A non-null value from Penetrates.GetOptionsOnStarting wins; otherwise IOptions<TOptions>
        // is resolved from the given provider or the root.
        var optionsOfOnStarting = Penetrates.GetOptionsOnStarting<TOptions>();

        if (optionsOfOnStarting == null)
        {
            var isg = GetService<IOptions<TOptions>>(serviceProvider ?? RootServices);
            // If RootServices is also null, GetService falls through to GetServiceProvider.
            if (isg == null)
                return default;
            return isg.Value;
        }

        return optionsOfOnStarting;
    }


    /// <summary>
    /// 用泛型获取服务
    /// 如果存在全局的单例，将永远返回首次注册范围内的服务，否则将新建或在HttpContext中获取
    /// </summary>
    /// <typeparam name="TService"></typeparam>
    /// <returns></returns>
    public static TService GetService<TService>(IServiceProvider serviceProvider = null)
        where TService : class
    {
        return GetService(typeof(TService), serviceProvider) as TService;
    }

    public static object GetService(Type type, IServiceProvider serviceProvider = null) => (serviceProvider ?? GetServiceProvider(type)).GetService(type);

    /// <summary>
    /// 用泛型获取服务
    /// 如果存在全局的单例，将永远返回首次注册范围内的服务，否则将新建或在HttpContext中获取
    /// </summary>
    /// <typeparam name="TService"></typeparam>
    /// <returns></returns>
    public static IServiceProvider GetServiceProvider(Type serviceType)
    {
        //查找单例，基于：全局运用 -> 创建程序域共有对象
        if (RootServices != null)
        {
            // Generic types are matched by their open definition, so IOptions<Foo> matches a
            // singleton registration of IOptions<>. A closed registration of a generic type is
            // never found here.
            var hasSingleton = InternalApp.InternalServices
                          .Where(u => u.ServiceType == (serviceType.IsGenericType ? serviceType.GetGenericTypeDefinition() : serviceType))
                          .Where(u => u.Lifetime == ServiceLifetime.Singleton).Any();

            if (hasSingleton)
                return RootServices;
        }

        //基于：web域
        if (HttpContext?.RequestServices != null)
        {
            // For a service that is not a singleton, inside a request, the request-scoped
            // container is used.
            return HttpContext.RequestServices;
        }

        if (RootServices != null)
        {
            // Each call outside a request creates a fresh scope, so scoped services are not shared
            // between calls.
            var serviceScope = RootServices.CreateScope();
            UnmanagedObjects.Add(serviceScope);
            return serviceScope.ServiceProvider;
        }

        // Before the app is built, a provider is built from the collection on every call.
        var serviceProvider = InternalApp.InternalServices.BuildServiceProvider();
        UnmanagedObjects.Add(serviceProvider);
        return serviceProvider;
    }

    /// <summary>
    /// 捕获异常（防止嵌套默认值，这样设计方法）
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="action"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    static T CatchOrDefault<T>(Func<T> action,T defaultValue = default) where T : class
    {
        // Any exception is swallowed and defaultValue is returned.
        try
        {
            return action();
        }catch { return defaultValue; }
    }
}
