// Stand-in for the Autofac.Extras.DynamicProxy package, which no registry serves: the two
// registration extensions this project calls. A component so registered is handed out wrapped in a
// Castle interface proxy that runs the interceptors named by InterceptedBy around each call.
using Autofac.Builder;
using Autofac.Core;
using Castle.DynamicProxy;
using System;
using System.Linq;

namespace Autofac.Extras.DynamicProxy
{
    public static class RegistrationExtensions
    {
        private const string InterceptorsKey = "Autofac.Extras.DynamicProxy.InterceptorServices";

        private static readonly ProxyGenerator generator = new ProxyGenerator();

        /// <summary>
        /// Wraps each activated instance in a proxy of the interfaces it is registered as.
        /// </summary>
        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> EnableInterfaceInterceptors<TLimit, TActivatorData, TStyle>(this IRegistrationBuilder<TLimit, TActivatorData, TStyle> registration)
        {
            registration.OnActivating(e =>
            {
                if (!e.Component.Metadata.TryGetValue(InterceptorsKey, out object value) || !(value is Type[] interceptorTypes) || interceptorTypes.Length == 0)
                    return;
                var interfaces = e.Component.Services.OfType<IServiceWithType>().Select(s => s.ServiceType)
                    .Where(t => t.IsInterface && t.IsVisible && t.IsInstanceOfType(e.Instance)).Distinct().ToArray();
                if (interfaces.Length == 0)
                    return;
                var interceptors = interceptorTypes.Select(t => (IInterceptor)e.Context.Resolve(t)).ToArray();
                e.ReplaceInstance(generator.CreateInterfaceProxyWithTarget(interfaces[0], interfaces.Skip(1).ToArray(), e.Instance, interceptors));
            });
            return registration;
        }

        /// <summary>
        /// Names the interceptor services, resolved from the container, that the proxy runs.
        /// </summary>
        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> InterceptedBy<TLimit, TActivatorData, TStyle>(this IRegistrationBuilder<TLimit, TActivatorData, TStyle> registration, params Type[] interceptorServiceTypes)
        {
            return registration.WithMetadata(InterceptorsKey, interceptorServiceTypes);
        }
    }
}
