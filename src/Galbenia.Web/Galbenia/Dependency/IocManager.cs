/*
 * Wraps a Castle Windsor container behind the program's registrar and resolver interfaces, and the
 * static constructor builds one process-wide manager. Services are registered either explicitly,
 * with a singleton or transient lifestyle, or by scanning an assembly for classes that implement
 * one of the three lifestyle marker interfaces. Resolving goes straight to the container. The
 * disposable variants wrap the component together with this manager. When the container has
 * nothing that matches, the Type and name variants fall back to an empty wrapper or to the unnamed
 * component. Dispose tears down the container and whatever it holds.
 */
using System;
using System.Linq;
using System.Reflection;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.Windsor;

namespace Galbenia.Dependency
{
    /// <summary>
    /// 依赖注入容器，基于 Castle Windsor
    /// </summary>
    public class IocManager : IIocManager
    {
        /// <summary>
        /// 全局容器
        /// </summary>
        public static IocManager Instance { get; private set; }

        public IWindsorContainer IocContainer { get; private set; }

        /// <summary>
        /// Runs once, before Instance is first read. A manager created with new gets its own
        /// separate container and does not replace Instance.
        /// </summary>
        static IocManager()
        {
            Instance = new IocManager();
        }

        public IocManager()
        {
            IocContainer = new WindsorContainer();
            // The manager resolves itself, so services can take IIocManager in their constructors.
            IocContainer.Register(Component.For<IocManager, IIocManager, IIocRegistrar, IIocResolver>().Instance(this));
        }

        /// <summary>
        /// T is registered as its own implementation. Singleton is the default lifestyle.
        /// </summary>
        public void Register<T>(DependencyLifeStyle lifeStyle = DependencyLifeStyle.Singleton) where T : class
        {
            IocContainer.Register(ApplyLifestyle(Component.For<T>(), lifeStyle));
        }

        public void Register<TType, TImpl>(DependencyLifeStyle lifeStyle = DependencyLifeStyle.Singleton)
            where TType : class
            where TImpl : class, TType
        {
            // Both TType and TImpl are exposed as services, so the same component resolves when
            // asked for either type.
            IocContainer.Register(ApplyLifestyle(Component.For<TType, TImpl>().ImplementedBy<TImpl>(), lifeStyle));
        }

        public void Register<TType>(string name, Type impl, DependencyLifeStyle lifeStyle = DependencyLifeStyle.Singleton)
            where TType : class
        {
            // The name lets Resolve<T>(name) and ResolveAsDisposable<T>(name) choose this
            // implementation among several registered for TType.
            IocContainer.Register(ApplyLifestyle(Component.For<TType>().ImplementedBy(impl).Named(name), lifeStyle));
        }

        public bool RegisterIfNot<T>(DependencyLifeStyle lifeStyle = DependencyLifeStyle.Singleton) where T : class
        {
            // The check is by service type only. Any existing registration counts, and it is left
            // unchanged.
            if (IsRegistered<T>())
            {
                return false;
            }
            Register<T>(lifeStyle);
            return true;
        }

        public bool RegisterIfNot<TType, TImpl>(DependencyLifeStyle lifeStyle = DependencyLifeStyle.Singleton)
            where TType : class
            where TImpl : class, TType
        {
            // Only TType is checked: if TType is already registered with another implementation,
            // TImpl is not registered.
            if (IsRegistered<TType>())
            {
                return false;
            }
            Register<TType, TImpl>(lifeStyle);
            return true;
        }

        public void RegisterAssemblyByConvention(Assembly assembly)
        {
            // Runs three scans, one for each marker interface, and includes non-public classes but
            // skips open generic classes. Each class is exposed as itself and as its default
            // interfaces, which are the ones whose name matches the class name, e.g.
            // GalbeniaObjectMapper also resolves as IGalbeniaObjectMapper.
            IocContainer.Register(
                Classes.FromAssembly(assembly).IncludeNonPublicTypes().BasedOn<ITransientDependency>()
                    .If(type => !type.GetTypeInfo().IsGenericTypeDefinition)
                    .WithService.Self().WithService.DefaultInterfaces().Configure(NameByAttribute).LifestyleTransient(),
                Classes.FromAssembly(assembly).IncludeNonPublicTypes().BasedOn<ISingletonDependency>()
                    .If(type => !type.GetTypeInfo().IsGenericTypeDefinition)
                    .WithService.Self().WithService.DefaultInterfaces().Configure(NameByAttribute).LifestyleSingleton(),
                Classes.FromAssembly(assembly).IncludeNonPublicTypes().BasedOn<IPerThreadDependency>()
                    .If(type => !type.GetTypeInfo().IsGenericTypeDefinition)
                    .WithService.Self().WithService.DefaultInterfaces().Configure(NameByAttribute).LifestylePerThread());
        }

        /// <summary>
        /// Classes marked IocServiceNamed are registered under that name.
        /// </summary>
        private static void NameByAttribute(ComponentRegistration registration)
        {
            // Passing false means an attribute on a base class is ignored. A null or empty name
            // keeps Windsor's default component name.
            var attribute = registration.Implementation.GetCustomAttribute<IocServiceNamedAttribute>(false);
            if (attribute != null && !string.IsNullOrEmpty(attribute.ServiceName))
            {
                registration.Named(attribute.ServiceName);
            }
        }

        public bool IsRegistered(Type type)
        {
            return IocContainer.Kernel.HasComponent(type);
        }

        public bool IsRegistered<T>()
        {
            return IsRegistered(typeof(T));
        }

        public T Resolve<T>()
        {
            return IocContainer.Resolve<T>();
        }

        public T Resolve<T>(string name)
        {
            return IocContainer.Resolve<T>(name);
        }

        public T Resolve<T>(object argumentsAsAnonymousType)
        {
            // The anonymous object's property names are matched to constructor parameter names,
            // e.g. new { billType = 3 } fills a parameter named billType.
            return IocContainer.Resolve<T>(Arguments.FromProperties(argumentsAsAnonymousType));
        }

        public T Resolve<T>(string name, object argumentsAsAnonymousType)
        {
            return IocContainer.Resolve<T>(name, Arguments.FromProperties(argumentsAsAnonymousType));
        }

        public object Resolve(Type type)
        {
            return IocContainer.Resolve(type);
        }

        public T[] ResolveAll<T>()
        {
            return IocContainer.ResolveAll<T>();
        }

        public IDisposableDependencyObjectWrapper<T> ResolveAsDisposable<T>()
        {
            return new DisposableDependencyObjectWrapper<T>(this, Resolve<T>());
        }

        public IDisposableDependencyObjectWrapper<T> ResolveAsDisposable<T>(object argumentsAsAnonymousType)
        {
            return new DisposableDependencyObjectWrapper<T>(this, Resolve<T>(argumentsAsAnonymousType));
        }

        /// <summary>
        /// The component registered under name (a bill's app service under its bill type's name, as
        /// the bill managers ask for it); where no component has that name, the type's own
        /// component, as a call without the name gives it
        /// </summary>
        public IDisposableDependencyObjectWrapper<T> ResolveAsDisposable<T>(string name)
        {
            // HasComponent(name) looks up a component name, not a type. A null, empty or unknown
            // name falls back to the default component for T, which Windsor rejects if T is not
            // registered either.
            var named = !string.IsNullOrEmpty(name) && IocContainer.Kernel.HasComponent(name);
            return new DisposableDependencyObjectWrapper<T>(this, named ? Resolve<T>(name) : Resolve<T>());
        }

        /// <summary>
        /// The component registered for the given type (a validator class named by an attribute), as T;
        /// a wrapper with an empty Object when the type is not registered, as its callers check
        /// </summary>
        public IDisposableDependencyObjectWrapper<T> ResolveAsDisposable<T>(Type type)
        {
            if (!IsRegistered(type))
            {
                return new NullDependencyObjectWrapper<T>(this);
            }
            // The cast throws if the component registered for type is not a T;
            // ResolveIsNullOrEmptyAsDisposable checks for that instead.
            return new DisposableDependencyObjectWrapper<T>(this, (T)Resolve(type));
        }

        /// <summary>
        /// A wrapper with an empty Object when the type is null or not registered, or its component is not a T
        /// </summary>
        public IDisposableDependencyObjectWrapper<T> ResolveIsNullOrEmptyAsDisposable<T>(Type type)
        {
            if (type == null || !IocContainer.Kernel.HasComponent(type))
            {
                return new NullDependencyObjectWrapper<T>(this);
            }
            var component = Resolve(type);
            if (!(component is T))
            {
                // The component was created but will not be handed out, so it is released here
                // rather than left with the container.
                Release(component);
                return new NullDependencyObjectWrapper<T>(this);
            }
            return new DisposableDependencyObjectWrapper<T>(this, (T)component);
        }

        public IDisposableDependencyObjectWrapper<T> ResolveIsNullOrEmptyAsDisposable<T>(string name)
        {
            // Unlike the Type overload, the named component's type is not checked against T before
            // it is resolved.
            if (string.IsNullOrEmpty(name) || !IocContainer.Kernel.HasComponent(name))
            {
                return new NullDependencyObjectWrapper<T>(this);
            }
            return new DisposableDependencyObjectWrapper<T>(this, Resolve<T>(name));
        }

        public void Release(object obj)
        {
            // Windsor disposes a released transient component; singletons live on until the
            // container itself is disposed.
            IocContainer.Release(obj);
        }

        private static ComponentRegistration<T> ApplyLifestyle<T>(ComponentRegistration<T> registration, DependencyLifeStyle lifeStyle)
            where T : class
        {
            // Every value other than Transient, including an undefined enum value, falls through
            // to Singleton.
            switch (lifeStyle)
            {
                case DependencyLifeStyle.Transient:
                    return registration.LifestyleTransient();
                default:
                    return registration.LifestyleSingleton();
            }
        }

        /// <summary>
        /// Disposes the Windsor container and every component it holds.
        /// </summary>
        public void Dispose()
        {
            // Instance is not reset, so after the global manager is disposed it still points at
            // the disposed container.
            IocContainer.Dispose();
        }
    }
}
