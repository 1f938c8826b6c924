/*
 * Sets up the web application's root module, which pulls in the other modules and fills the Castle
 * Windsor container with the services the site resolves later. The constructor hooks the module's
 * installed event. Install then registers the session, user context, version, security, menu,
 * login and configuration services, each with an explicit lifestyle. It finishes by scanning this
 * assembly for login validators and initializing the assembly mapper.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.MicroKernel.Registration;
using GartaDor.SDK.Updates;
using GartaDor.SDK.Validation;
using TelriDor;
using TelriDor.Runtime.Session;
using TelriDor.Versions;
using TelriDor.Web.Accounts;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Costing;
using TelriDor.Web.Config;
using TelriDor.Web.Caches;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Language;
using TelriDor.Web.Core.PictureManager;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.CostingReRun;
using TelriDor.Web.FrameWorks.Abp.HangFire;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.HangFire;
using TelriDor.Web.Logins;
using TelriDor.Web.Logins.Validation;
using TelriDor.Web.Menus;
using TelriDor.Web.PictureManagerConfig;
using TelriDor.Web.ReportModules;
using Galbenia.Language;
using System;
using TelriDor.Web.Api;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.FrameWorks.HangFire;
using TelriDor.Web.Manufacture;
using TelriDor.Web.OpManage;
using TelriDor.Web.VipModules.UI;

namespace TelriDor.Web
{
    /// <summary>
    /// DependsOn makes the module system load every listed module before this one, so their
    /// services are available when Install runs.
    /// </summary>
    [DependsOn(typeof(ReportModule),
        typeof(AppCoreUIModule),
        typeof(AppVipUIModule),
        typeof(BasicConfigModule),
        typeof(OpManageModule),
        typeof(WebConfigModule),
        typeof(TelriDorBillPublicServiceModules),
        typeof(TorreNexCoreModule),
        typeof(TorreNexCachesModule),
        typeof(AbpHangfireModule),
        typeof(AppApiModule),
        typeof(ManufactureModule))]

    public class StartupModule : AppModule
    {
        public StartupModule()
        {
            // The handler is subscribed once per module instance; OnModuleInstalled currently has
            // an empty body.
            OnInstalled += OnModuleInstalled;
        }

        public override void Install()
        {
            // Base registration runs first, so the explicit registrations below are added after
            // whatever the base module installs.
            base.Install();
            // One TelriDorSession per thread serves all five service types, so a user, tenant or
            // DB identifier resolved on the same thread reads the same session object.
            IocManager.IocContainer.Register(
                Component
                    .For<TelriDorSession, ITelriDorSession, IUserIdentifier, ITenantIdentifier, IDBIdentifier>()
                    .ImplementedBy<TelriDorSession>()
                    .LifestylePerThread());
            // Transient means a new UserContext is built on every resolve, unlike the per-thread
            // session it may read from.
            IocManager.IocContainer.Register(Component.For<IUserContext, UserContext>().LifestyleTransient());

            // Singletons are shared across all requests and threads, so these implementations must
            // not hold per-user state.
            IocManager.IocContainer.Register(
                Component.For<ITelriDorSessionAdditional, TelriDorSessionAdditional>().ImplementedBy<TelriDorSessionAdditional>().LifestyleSingleton());

            IocManager.IocContainer.Register(
                Component.For<ProductVersion, IProductVersion>().ImplementedBy<ProductVersion>().LifestyleSingleton());

            IocManager.Register<ISeriesSecurityManager, SeriesSecurityManager>(DependencyLifeStyle.Singleton);
            IocManager.Register<IUpdateDogData, UpdateDogData>(DependencyLifeStyle.Singleton);
            IocManager.Register<IMenu, MenuProvider>(DependencyLifeStyle.Singleton);

            // Login, account and configuration services are transient, so each resolve gets a
            // fresh instance.
            IocManager.Register<ILoginService, TelriDor.Web.Logins.LoginService>(DependencyLifeStyle.Transient);
            IocManager.Register<IAccountInfo, AccountInfo>(DependencyLifeStyle.Transient);
            IocManager.Register<IPictureManagerConfiguration, PictureManagerConfiguration>(DependencyLifeStyle.Transient);
            IocManager.Register<ICostingConfig, CostingConfig>(DependencyLifeStyle.Transient);
            IocManager.Register<IGalbeniaLanguageBase, GraspLanguageHandle>(DependencyLifeStyle.Transient);

            // Every class in this assembly deriving from ILoginValidationBase is registered under
            // all of its interfaces; adding a validator class is enough to make it resolvable.
            IocManager.IocContainer.Register(
                Classes.FromThisAssembly().BasedOn<ILoginValidationBase>().WithService.AllInterfaces().LifestyleTransient()
            );
            // This runs last, after every registration, so the mapper is resolved from a container
            // that already holds this module's components.
            IocManager.IocContainer.Resolve<ILoadAssemblyMapper>().Initialize();
        }

        void CreateBackGroundJob()
        {
            IocManager.Register<IBackgroundWorkerDo, TestWorker>(DependencyLifeStyle.Singleton);
        }

        /// <summary>
        /// Empty handler for the installed event wired in the constructor.
        /// </summary>
        protected void OnModuleInstalled(object module, EventArgs args)
        {
        }
    }
}
