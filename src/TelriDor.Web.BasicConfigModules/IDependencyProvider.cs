/*
 * Contract for reaching the IoC registrar and resolver and for resolving services inside
 * disposable wrappers, with or without an arguments object; AllChannelList exposes
 * BasicConfigModuleDependencyProvider.Default through it.
 */
using Galbenia;
using GalbeniaDependency = Galbenia.Dependency;

namespace TelriDor.Web.BasicConfigModules
{
    public interface IDependencyProvider
    {
        GalbeniaDependency.IIocRegistrar GetRegistrar();

        GalbeniaDependency.IIocResolver GetResovler();

        GalbeniaDependency.IDisposableDependencyObjectWrapper<TType> GetService<TType>();

        GalbeniaDependency.IDisposableDependencyObjectWrapper<TType> GetService<TType>(object arguments);
    }
}
