/*
 * Static front for the shared IocManager instance that registers a type only when it is not yet
 * registered and resolves types without calling the container for unregistered ones.
 */
using Galbenia.Dependency;

namespace Galbenia.Web.Script.UI.Configurations
{
    public class ControlsSettings
    {
        private static IIocManager ioc = IocManager.Instance;

        public static bool Register<TType, TImpl>
            (DependencyLifeStyle lifeStyle = DependencyLifeStyle.Singleton)
            where TType : class
            where TImpl : class, TType
        {
            return ioc.RegisterIfNot<TType, TImpl>(lifeStyle);
        }

        public static T Resolve<T>() {
            // An unregistered type yields default(T), which is null for reference types.
            if (ioc.IsRegistered<T>())
                return ioc.Resolve<T>();
            else
                return default(T);
        }

        public static IDisposableDependencyObjectWrapper<TType> ResolveAsDisposable<TType>()
        {
            // An unregistered type gets a NullDependencyObjectWrapper over the same container
            // instead of a resolve call.
            if (ioc.IsRegistered(typeof(TType)))
                return ioc.ResolveAsDisposable<TType>();
            else
                return new NullDependencyObjectWrapper<TType>(ioc);
        }
    }
}
