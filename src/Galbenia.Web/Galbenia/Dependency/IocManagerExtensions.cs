namespace Galbenia.Dependency
{
    /// <summary>
    /// Registration and lookup of services by name.
    /// </summary>
    public static class IocManagerExtensions
    {
        /// <summary>
        /// Registers TImpl for TType under the given name.
        /// </summary>
        public static void Register<TType, TImpl>(this IIocRegistrar ioc, string name, DependencyLifeStyle lifeStyle = DependencyLifeStyle.Singleton)
            where TType : class
            where TImpl : class, TType
        {
            ioc.Register<TType>(name, typeof(TImpl), lifeStyle);
        }

        /// <summary>
        /// Whether a service of type T is registered under the given name.
        /// </summary>
        public static bool IsRegistered2<T>(this IIocManager ioc, string name)
        {
            var handler = ioc.IocContainer.Kernel.GetHandler(name);
            return handler != null && typeof(T).IsAssignableFrom(handler.ComponentModel.Implementation);
        }
    }
}
