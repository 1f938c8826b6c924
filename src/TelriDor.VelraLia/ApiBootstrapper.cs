/*
 * Holds the single process-wide entry point that maps API names to service types and resolves them
 * through the shared IoC container. The static constructor builds the instance, which also owns
 * the ApiController used to run requests. AddApi must run for a name before GetApi can find it.
 */
using Galbenia.Dependency;
using System;
using System.Collections.Concurrent;

namespace TelriDor.VelraLia
{
    public class ApiBootstrapper
    {
        #region 属性
        public IIocManager Ioc { get; private set; }

        internal ApiController Controller { get; private set; }


        private ConcurrentDictionary<string, Type> _storeServiceType;
        #endregion

        private ApiBootstrapper()
        {
            Initializer();
            Controller = new ApiController();
        }
        private void Initializer()
        {
            Ioc = IocManager.Instance;
            _storeServiceType = new ConcurrentDictionary<string, Type>();
        }

        static ApiBootstrapper()
        {
            Instance = new ApiBootstrapper();
        }

        public static ApiBootstrapper Instance { get; private set; }

        public void AddApi<T>(string nameSpace) where T : class
        {
            // Keys are stored lowercase and a repeated name keeps its first type, so GetApi finds
            // an entry only when given the lowercase name.
            _storeServiceType.TryAdd(nameSpace.ToLower(), typeof(T));
            if (Ioc.IsRegistered<T>())
                return;
            Ioc.Register<T>(DependencyLifeStyle.Transient);
        }

        public IOpenApi GetApi(string nameSpace)
        {
            Type type;
            if (_storeServiceType.TryGetValue(nameSpace, out type) == false)
                return null;

            return Ioc.Resolve<IOpenApi>(type);
        }

        /// <summary>
        /// 方法注册
        /// </summary>
        public void Register()
        {
            ApiRegister.RegisterApiType();
            ApiRegister.RegisterApiCode();
        }
    }
}
