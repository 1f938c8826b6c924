using Ac.Core.Autofac;
using Ac.Core.Db;
using Ac.Core.Db.DbMasterProvider;
using Ac.Core.Session;
using Ac.Model.System;
using Autofac;
using Autofac.Extras.DynamicProxy;
using System.IO;
using System.Reflection;
using Module = Autofac.Module;

namespace System
{
    /// <summary>
    /// Static container holder: services are registered on a builder, which is built once on the
    /// first Resolve call.
    /// </summary>
    public static class IocManager
    {
        static IocManager()
        {
            Container = new ContainerBuilder();
        }

        /// <summary>
        /// Lazy defers the build until the first Resolve, so registrations added to Container
        /// before then are included; Lazy also keeps the build to a single run across threads.
        /// </summary>
        private static readonly Lazy<IContainer> container = new Lazy<IContainer>(Initialization);

        /// <summary>
        /// Set to null once the container is built, so callers must add any registrations before
        /// the first Resolve.
        /// </summary>
        public static ContainerBuilder Container { get; private set; }

        /// <summary>
        /// 初始化与加载
        /// </summary>
        /// <returns></returns>
        private static IContainer Initialization()
        {
            Container.RegisterType<LogInterceptor>().AsSelf();

            OtherRegister();

            // The first character of the SystemType name picks the edition services, e.g. S3
            // takes "Ac.Business.TypeS", since only the first letter is kept.
            var type = AppSettings.AcSystemType.ToString().Substring(0, 1);
            Type[] interceptorServiceTypes = { typeof(LogInterceptor) };
            // The service interfaces (Ac.IBusiness), the shared services (Ac.Business) and the
            // edition services (Ac.Business.Type*) are all compiled into this assembly, so they
            // are told apart by namespace.
            Assembly commonService = typeof(IocManager).Assembly;
            // The edition services are registered before the shared ones; with Autofac the later
            // registration wins for a given interface.
            Container.RegisterAssemblyTypes(commonService).Where(t => BusinessEdition(t) == type).AsImplementedInterfaces().EnableInterfaceInterceptors().InterceptedBy(interceptorServiceTypes);
            Container.RegisterAssemblyTypes(commonService).Where(t => BusinessEdition(t) == string.Empty).AsImplementedInterfaces().EnableInterfaceInterceptors().InterceptedBy(interceptorServiceTypes);

            // After the build the builder is dropped, and any later use of Container throws a
            // NullReferenceException.
            var ret = Container.Build();
            Container = null;
            return ret;
        }

        /// <summary>
        /// The edition letter of a business service ("S" for Ac.Business.TypeS.*), an empty
        /// string for a shared one (Ac.Business.*, also under the Tallenex name), and null for any
        /// other type, including the Ac.Business.Core helpers.
        /// </summary>
        private static string BusinessEdition(Type t)
        {
            var parts = (t.Namespace ?? string.Empty).Split('.');
            if (parts.Length < 2 || (parts[0] != "Ac" && parts[0] != "Tallenex") || parts[1] != "Business")
                return null;
            if (parts.Length > 2 && parts[2] == "Core")
                return null;
            if (parts.Length > 2 && parts[2].StartsWith("Type"))
                return parts[2].Substring(4);
            return string.Empty;
        }

        public static T Resolve<T>() where T : class
        {
            return container.Value.Resolve<T>();
        }

        /// <summary>
        /// 其他程序集注册
        /// </summary>
        private static void OtherRegister()
        {
            // Each edition registers its own session and master database providers; for any other
            // SystemType neither is registered, so resolving them fails.
            if (AppSettings.AcSystemType == SystemType.S3)
            {
                Container.RegisterType<S3SessionProvider>().As<ISessionProvider>();
                Container.RegisterType<S3DbMasterProvider>().As<IDbMasterProvider>();
                RegisterOtherSdk("S3.Sdk.ForAc");
            }
            else if (AppSettings.AcSystemType == SystemType.Ac)
            {
                Container.RegisterType<AcSessionProvider>().As<ISessionProvider>();
                Container.RegisterType<AcDbMasterProvider>().As<IDbMasterProvider>();
            }
            else if (AppSettings.AcSystemType == SystemType.D9)
            {
                Container.RegisterType<D9SessionProvider>().As<ISessionProvider>();
                Container.RegisterType<D9DbMasterProvider>().As<IDbMasterProvider>();
            }
            Container.RegisterType<DbSqlLogProvider>().As<ISqlLogProvider>();
        }
        /// <summary>
        /// 注册第三方服务
        /// </summary>
        /// <param name="skdFileName"></param>
        private static void RegisterOtherSdk(string skdFileName)
        {
            // A missing SDK file is only logged, so startup carries on without those services.
            var dllPath = Path.Combine(FileExtension.AssemblyDirectory, $"{skdFileName}.dll");
            if (File.Exists(dllPath))
            {
                var s3Assemblies = Assembly.Load(skdFileName);
                if (s3Assemblies != null)
                {
                    Container.RegisterAssemblyTypes(s3Assemblies, s3Assemblies).AsImplementedInterfaces();
                    LogTools.Info($"注册程序集{skdFileName}.dll成功");
                }
            }
            else
            {
                LogTools.Error($"未找到文件{skdFileName}.dll");
            }
        }
    }
}
