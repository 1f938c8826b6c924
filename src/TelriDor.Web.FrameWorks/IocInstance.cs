/*
 * Static access to services in the global ioc container, for code that cannot take them through
 * its constructor.
 */
using Galbenia.Dependency;

namespace TelriDor.Web.FrameWorks
{
    /// <summary>
    /// 取ioc容器(IocManager.Instance)中注册的服务
    /// </summary>
    public static class IocInstance
    {
        /// <summary>
        /// 容器中注册的日志(ILogger); 未注册时为 NullLogger
        /// </summary>
        public static global::TelriDor.ILogger Log
        {
            get
            {
                var ioc = IocManager.Instance;
                // Falls back to the no-op logger when there is no container yet or no logger is
                // registered, so logging calls never need a null check.
                return ioc != null && ioc.IsRegistered<global::TelriDor.ILogger>() ? ioc.Resolve<global::TelriDor.ILogger>() : global::TelriDor.NullLogger.Instance;
            }
        }

        /// <summary>
        /// name 为空时按类型取, 否则按注册名取; 没有以此名注册而该服务只有一个未命名的组件时取那一个
        /// (调用方以自己的名字取唯一的连接工厂、审核服务)
        /// </summary>
        public static T Resolve<T>(string name = "")
        {
            var ioc = IocManager.Instance;
            // An empty name resolves by type alone.
            if (string.IsNullOrEmpty(name))
                return ioc.Resolve<T>();
            // With no component registered under this name, the code checks for the one case it
            // can still serve: a single component of this service that has no name.
            if (!ioc.IsRegistered2<T>(name))
            {
                var handlers = ioc.IocContainer.Kernel.GetHandlers(typeof(T));
                // A component counts as unnamed when its name equals its implementation's full
                // type name. Only then is the request answered by type; otherwise the named
                // resolve below runs.
                if (handlers.Length == 1 && handlers[0].ComponentModel.Name == handlers[0].ComponentModel.Implementation.FullName)
                    return ioc.Resolve<T>();
            }
            return ioc.Resolve<T>(name);
        }

        /// <summary>
        /// 按类型取, 以匿名对象的属性为构造参数
        /// </summary>
        public static T ResolveArgs<T>(object argumentsAsAnonymousType)
        {
            // Each property of the anonymous object is matched by name to a constructor argument
            // of the resolved type.
            return IocManager.Instance.Resolve<T>(argumentsAsAnonymousType);
        }
    }
}
