/*
 * Resolves a service name to a ServiceDescriptor. Each descriptor is built the first time from
 * ApiRegister's type and code tables and then cached in a concurrent dictionary. Descriptors are
 * always created with singleton lifestyle.
 */
using TelriDor.Web.Api.Descriptor;
using TelriDor.Web.Api.Dto;
using System;
using System.Collections.Concurrent;

namespace TelriDor.Web.Api.Management
{
    public class ApiManager : IApiManager
    {
        private ConcurrentDictionary<string, ServiceDescriptor> _store;

        public ApiManager()
        {
            _store = new ConcurrentDictionary<string, ServiceDescriptor>();
        }

        public ServiceDescriptor GetServiceDescriptor(string serviceName)
        {
            ServiceDescriptor serviceDescriptor;
            _store.TryGetValue(serviceName, out serviceDescriptor);
            // A name is cached only when both a type and a non-Null code are registered; otherwise
            // null is returned and the registry lookup repeats on the next call. If two threads
            // build the same descriptor at once, TryAdd keeps the first, and the other caller
            // returns its own instance.
            if (serviceDescriptor == null)
            {
                Type type;
                ApiRegister._storeServiceType.TryGetValue(serviceName, out type);

                ServiceCode code = ServiceCode.Null;
                ApiRegister._storeServiceCode.TryGetValue(serviceName, out code);
                if (type != null && code != ServiceCode.Null)
                {
                    serviceDescriptor = new ServiceDescriptor(type, code, LifeStyle.Singleton);
                    _store.TryAdd(serviceName, serviceDescriptor);
                }
            }
            return serviceDescriptor;
        }
    }
}
