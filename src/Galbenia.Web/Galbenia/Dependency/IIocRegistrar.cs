/*
 * Registration side of the container. Every overload defaults to the Singleton lifestyle, so
 * transient or per-thread services must pass a lifestyle explicitly.
 */
using System;
using System.Reflection;

namespace Galbenia.Dependency
{
    /// <summary>
    /// 依赖注册
    /// </summary>
    public interface IIocRegistrar
    {
        void Register<T>(DependencyLifeStyle lifeStyle = DependencyLifeStyle.Singleton)
            where T : class;

        /// <summary>
        /// The TImpl : TType constraint checks at compile time that the implementation fits the
        /// service. The named overload takes a plain Type and gets no such check.
        /// </summary>
        void Register<TType, TImpl>(DependencyLifeStyle lifeStyle = DependencyLifeStyle.Singleton)
            where TType : class
            where TImpl : class, TType;

        /// <summary>
        /// 按名称注册实现类型，同一服务可以有多个名称不同的实现
        /// </summary>
        void Register<TType>(string name, Type impl, DependencyLifeStyle lifeStyle = DependencyLifeStyle.Singleton)
            where TType : class;

        bool RegisterIfNot<T>(DependencyLifeStyle lifeStyle = DependencyLifeStyle.Singleton)
            where T : class;

        bool RegisterIfNot<TType, TImpl>(DependencyLifeStyle lifeStyle = DependencyLifeStyle.Singleton)
            where TType : class
            where TImpl : class, TType;

        /// <summary>
        /// 按约定注册程序集中实现了 ITransientDependency、ISingletonDependency、IPerThreadDependency 的类
        /// </summary>
        void RegisterAssemblyByConvention(Assembly assembly);

        bool IsRegistered(Type type);

        bool IsRegistered<T>();
    }
}
