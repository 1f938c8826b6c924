/*
 * Resolves service names to ServiceDescriptor objects and caches them per instance. A descriptor
 * is built on first request from the type and code held in ApiRegister's static maps. Every
 * descriptor built here is marked Singleton, and names not fully registered yield null.
 */
using System;
using TelriDor.VelraLia.Descriptor;
using System.Collections.Generic;
using TelriDor.VelraLia.Dto;
using System.Collections.Concurrent;

namespace TelriDor.VelraLia.Management
{
    /// <summary>
    /// 管理器
    /// </summary>
    public class ApiManager : IApiManager
    {
        /// <summary>
        /// Api服务集合
        /// </summary>
        ConcurrentDictionary<string, ServiceDescriptor> _store = new ConcurrentDictionary<string, ServiceDescriptor>();

        /// <summary>
        /// 初始实例对象
        /// </summary>
        public ApiManager()
        {
            _store = new ConcurrentDictionary<string, ServiceDescriptor>();
        }

        /// <summary>
        /// 获取服务描述器
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public ServiceDescriptor GetServiceDescriptor(string serviceName)
        {
            ServiceDescriptor serviceDescriptor;
            // On a miss TryGetValue leaves serviceDescriptor null, which drives the lazy build
            // below.
            _store.TryGetValue(serviceName, out serviceDescriptor);
            if (serviceDescriptor == null)
            {
                Type serviceType;
                ApiRegister._storeServiceType.TryGetValue(serviceName, out serviceType);
                ServiceCode serviceCode = ServiceCode.Null;
                ApiRegister._storeServiceCode.TryGetValue(serviceName, out serviceCode);
                // Both a type and a non-Null code must be registered. Otherwise null is returned
                // and nothing is cached, so a later call looks the name up again.
                if (serviceType != null && serviceCode != ServiceCode.Null)
                {
                    serviceDescriptor = new ServiceDescriptor(serviceType, serviceCode, LifeStyle.Singleton);
                    // Concurrent first calls may each build a descriptor. Only the first TryAdd is
                    // stored, yet each caller returns the one it built.
                    _store.TryAdd(serviceName, serviceDescriptor);
                }
            }
            return serviceDescriptor;
        }
    }
}
