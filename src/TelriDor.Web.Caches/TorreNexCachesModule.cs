/*
 * Caching module that depends on the framework module and registers the cache services and then
 * the cache definitions. Install registers the definition configuration, the client notifier, the
 * define manager and the client version manager. The OnInstalled handler then resolves the
 * configuration and registers each provider type under its ClientCacheKeyItems name, with a level
 * and a flag for sending data to clients. Definitions are therefore registered only after Install
 * has made the configuration resolvable.
 */
using TelriDor.Web.Caches.BillName;
using TelriDor.Web.Caches.ClientCaches;
using TelriDor.Web.Caches.CompanyProvider;
using TelriDor.Web.Caches.DigitConfig;
using TelriDor.Web.Caches.LimitProvider;
using TelriDor.Web.Caches.MasterConfig;
using TelriDor.Web.Caches.MonthProc;
using TelriDor.Web.Caches.MultStockConfig;
using TelriDor.Web.Caches.PriceTrackProvider;
using TelriDor.Web.Caches.SysDataProvider;
using TelriDor.Web.Caches.UserConfig;
using TelriDor.Web.Caches.UserInfoProvider;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Modules;
using System;

namespace TelriDor.Web.Caches
{
    [TelriDor.Web.FrameWorks.Modules.DependsOn(typeof(TelriDorFrameWorkModule))]
    public class TorreNexCachesModule : AppModule
    {
        public TorreNexCachesModule()
        {
            // Hooked in the constructor so the definition registrations run after Install.
            this.OnInstalled += OnModuleInstalled;
        }
        public override void Install()
        {
            base.Install();
            // Singleton, so definitions registered by the handler are seen by every later resolve.
            this.IocManager.Register<ICacheDefineConfiguration, CacheDefineConfiguration>(Galbenia.Dependency.DependencyLifeStyle.Singleton);
            // Transient: each resolve builds a new instance, as CacheDefineManager.notify does on
            // every call.
            this.IocManager.Register<IClientCacheManager, ClientCacheManager>(Galbenia.Dependency.DependencyLifeStyle.Transient);
           
            

            // Singleton, so its set of tracked keys is shared by every caller.
            this.IocManager.Register<ICacheDefineManager, CacheDefineManager>(Galbenia.Dependency.DependencyLifeStyle.Singleton);

            this.IocManager.Register<IUserClientCacheVersionManager, UserClientCacheVersionManager>(Galbenia.Dependency.DependencyLifeStyle.Singleton);
        }

        private void RegisterCacheDataBaseProvider()
        {
            var manager = this.IocManager.Resolve<ICacheDefineConfiguration>();
            // Not written to clients, so ClientCacheManager leaves SysData out of its bundle
            // although it is in the default key list.
            manager.Register<SysDataDataBaseProvider>(ClientCacheKeyItems.SysData.ToString(), ServerCacheLevel.Tenant, false);
            manager.Register<UserConfigDataBaseProvider>(ClientCacheKeyItems.UserConfig.ToString(), ServerCacheLevel.Tenant, true);
            manager.Register<DigitConfigDataBaseProvider>(ClientCacheKeyItems.Digit.ToString(), ServerCacheLevel.Tenant, true);
            manager.Register<MultStockDataBaseProvider>(ClientCacheKeyItems.MulStock.ToString(), ServerCacheLevel.Tenant, true);
            manager.Register<PriceTrackDataBaseProvider>(ClientCacheKeyItems.PriceTrack.ToString(), ServerCacheLevel.Tenant, true);
            //不允许客户端获取所有用户的权限信息，只能获取当前此用户的
            manager.Register<LimitDataBaseProvider>(ClientCacheKeyItems.Limit.ToString(), ServerCacheLevel.User, true);
            // User level, so ClientCacheManager loads it with the caller's own user id, and data
            // pushes for it target that user.
            manager.Register<UserInfoDataBaseProvider>(ClientCacheKeyItems.UserInfo.ToString(), ServerCacheLevel.User, true);

            //客户端还未用
            manager.Register<BillNameDataBaseProvider>(ClientCacheKeyItems.BillName.ToString(), ServerCacheLevel.Tenant, false);
            manager.Register<StypeMonthProcDataBaseProvider>(ClientCacheKeyItems.StypeMonthProc.ToString(), ServerCacheLevel.Tenant, false);

            // Program level: ClientCacheManager zeroes the company id when loading it.
            manager.Register<FxMasterConfigDataBaseProvider>(ClientCacheKeyItems.FxMasterConfig.ToString(), ServerCacheLevel.Program, false);
            manager.Register<CompanyConfigDataBaseProvider>(ClientCacheKeyItems.CompanyConfig.ToString(), ServerCacheLevel.Company, false);
        }
        protected void OnModuleInstalled(object module, EventArgs args)
        {
            this.RegisterCacheDataBaseProvider();

        }



    }
}
