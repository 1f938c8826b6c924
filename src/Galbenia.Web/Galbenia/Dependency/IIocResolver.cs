/*
 * Declares how the framework gets components from the container. A component can be looked up by
 * type, by registered name, with constructor arguments taken from an anonymous object's
 * properties, or as every registration of a type. It can also come back inside an
 * IDisposableDependencyObjectWrapper. IsRegistered lets a caller check for a registration before
 * resolving.
 */
using System;

namespace Galbenia.Dependency
{
    /// <summary>
    /// 依赖解析
    /// </summary>
    public interface IIocResolver
    {
        T Resolve<T>();

        T Resolve<T>(string name);

        /// <summary>
        /// 解析并以匿名对象的属性作为构造参数
        /// </summary>
        T Resolve<T>(object argumentsAsAnonymousType);

        T Resolve<T>(string name, object argumentsAsAnonymousType);

        /// <summary>
        /// Non-generic form, for when the type is known only at run time.
        /// </summary>
        object Resolve(Type type);

        T[] ResolveAll<T>();

        IDisposableDependencyObjectWrapper<T> ResolveAsDisposable<T>();

        IDisposableDependencyObjectWrapper<T> ResolveAsDisposable<T>(object argumentsAsAnonymousType);

        /// <summary>
        /// 按注册名取（单据管理器以单据类型名取其应用服务）; 没有以此名注册的组件时按类型取
        /// </summary>
        IDisposableDependencyObjectWrapper<T> ResolveAsDisposable<T>(string name);

        /// <summary>
        /// 按类型取注册的组件（如缓存定义的数据库提供者类型）
        /// </summary>
        IDisposableDependencyObjectWrapper<T> ResolveAsDisposable<T>(Type type);

        /// <summary>
        /// 名称为空或未注册时返回 Object 为空的包装
        /// </summary>
        IDisposableDependencyObjectWrapper<T> ResolveIsNullOrEmptyAsDisposable<T>(string name);

        void Release(object obj);

        bool IsRegistered(Type type);

        bool IsRegistered<T>();
    }
}
