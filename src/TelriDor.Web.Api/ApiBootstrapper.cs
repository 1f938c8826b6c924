/*
 * Keeps one process-wide instance that maps API method keys to handler types, registers those
 * types in the shared IoC container and resolves a handler for a call. The static constructor
 * builds the instance. Its constructor sets the container and the map before it creates the
 * version 2.0 and Yun controllers with it. Startup loads the app info cache and then fills the map
 * through the two register classes, and GetApi later reads the map by full method name or by
 * namespace. Dispose clears the map and disposes the container.
 */
using Galbenia.Dependency;
using TelriDor.Web.Api.ApiControllers;
using TelriDor.Web.Api.Configurations;
using TelriDor.Web.Api.Registers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.Api
{
    public class ApiBootstrapper : IDisposable
    {
        /// <summary>
        /// The key is the method name lowercased and trimmed, and the value is the type that GetApi
        /// resolves; being concurrent, it can be read and added to from several threads.
        /// </summary>
        private ConcurrentDictionary<string, Type> _storeServiceType;

        private bool isDispose = false;

        public static ApiBootstrapper Instance { get; private set; }

        static ApiBootstrapper()
        {
            Instance = new ApiBootstrapper();
        }

        public IIocManager Ioc { get; private set; }

        internal ApiController20 Controller20 { get; private set; }

        internal ApiYunController YunController { get; private set; }

        private ApiBootstrapper()
        {
            // Runs first so that Ioc and the map already exist when the two controllers receive
            // this instance.
            Initializer();
            Controller20 = new ApiController20(this);
            YunController = new ApiYunController(this);
        }

        private void Initializer()
        {
            Ioc = IocManager.Instance;
            _storeServiceType = new ConcurrentDictionary<string, Type>();
        }

        public void AddApi<T>(string nameSpace) where T : class
        {
            // TryAdd keeps the first type stored for a key, so a repeated name is ignored; for
            // example " FxApi.Etype " is stored as "fxapi.etype".
            _storeServiceType.TryAdd(
                nameSpace.ToLower().Trim(), typeof(T));
            // Registers each type once, so several names mapped to the same type leave a single
            // transient registration.
            if (!Ioc.IsRegistered<T>())
            {
                Ioc.Register<T>(DependencyLifeStyle.Transient);
            }
        }

        public void AddApi<T>(IList<string> nameSpace) where T : class
        {
           nameSpace.ToList().ForEach(action => { AddApi<T>(action); }); 
        }

        public void AddApi<T>(string nameSpace, Type type) where T : class
        {
            // Stores the given type under the name but registers T, and GetApi returns null unless
            // the stored type is itself registered in the container.
            _storeServiceType.TryAdd(
                nameSpace.ToLower().Trim(), type);
            if (!Ioc.IsRegistered<T>())
            {
                Ioc.Register<T>(DependencyLifeStyle.Transient);
            }
        }

        public IOpenApi GetApi(Dto.ApiMethodInfo methodInfo)
        {
            return GetApi(methodInfo, false);
        }

        public IOpenApi GetApi(Dto.ApiMethodInfo methodInfo, bool isMatchNamespace)
        {
            // The key is used exactly as given, so it matches only if the name is already in the
            // stored lowercase, trimmed form.
            var key = isMatchNamespace
                ? methodInfo.NameSpace
                : methodInfo.FullName;

            Type value;

            if (_storeServiceType.TryGetValue(key, out value))
            {
                // Also returns null when the key is known but its type is not registered, so
                // callers get the same null for unknown and unregistered methods.
                if (!Ioc.IsRegistered(value))
                    return null;
                var bll = Ioc.Resolve<IOpenApi>(value);
                return bll;
            }
            return null;
        }
        /// <summary>
        /// 注册Api接口
        /// </summary>
        public void Startup()
        {
            ApiInfoItemsCache.LoadAllAppInfo();
            Register();
        }

        public void Register()
        {
            var apiVersion20 = new ApiRegister20();
            apiVersion20.Register(this);

            var yunRegister = new ApiYunRegister();
            yunRegister.Register(this);
        }

        public virtual void Dispose()
        {
            isDispose = true;
            Dispose(isDispose);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Controller20 = null;
                YunController = null;
                Ioc.Dispose();
                Ioc = null;
                _storeServiceType.Clear();
            }
        }
    }
}
