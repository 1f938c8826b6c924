/*
 * Looks a service up in the IocManager container first, by name or by type, then in the ASP.NET
 * Core provider through WebApp. It returns the type's default when nothing is found or the lookup
 * fails. RegisterNotExists only registers a name that is still free, so the first registration
 * under a name wins.
 */
using System;
using Galbenia.Dependency;

namespace Galbenia.Web;

/// <summary>
/// 取服务：先取依赖注入容器 IocManager 中注册的，再取 ASP.NET Core 的服务；都没有时为默认值
/// </summary>
public static class App
{
    /// <summary>
    /// name 不为空时按名称取 IocManager 中注册的服务
    /// </summary>
    public static T Resolve<T>()
    {
        // Resolve, ResolveDefault and GetService all forward here without a name, so they share
        // the same type-based lookup order.
        return GetServiceDefault<T>();
    }

    public static T GetServiceDefault<T>(string name = null)
    {
        var ioc = IocManager.Instance;
        if (!string.IsNullOrEmpty(name))
        {
            // With a name, only the container is consulted; an unknown name gives default without
            // trying the ASP.NET Core provider.
            return ioc.IocContainer.Kernel.HasComponent(name) ? ioc.Resolve<T>(name) : default(T);
        }
        if (ioc.IsRegistered<T>())
        {
            return ioc.Resolve<T>();
        }
        try
        {
            return (T)WebApp.GetService(typeof(T));
        }
        catch (Exception)
        {
            // Any failure in the provider lookup or in the cast ends here. For a value type T, a
            // null service fails the unboxing and also yields default.
            return default(T);
        }
    }

    /// <summary>
    /// 按名称注册服务；该名称已注册时不替换
    /// </summary>
    public static void RegisterNotExists<T>(string name, Type impl, DependencyLifeStyle lifeStyle) where T : class
    {
        var ioc = IocManager.Instance;
        if (!ioc.IocContainer.Kernel.HasComponent(name))
        {
            ioc.Register<T>(name, impl, lifeStyle);
        }
    }

    public static T ResolveDefault<T>()
    {
        return GetServiceDefault<T>();
    }

    /// <summary>
    /// 取服务(同 GetServiceDefault，不按名称)
    /// </summary>
    public static T GetService<T>()
    {
        return GetServiceDefault<T>();
    }
}
