/*
 * Wires the web application's services into the IoC container at startup, as extension methods on
 * IApplicationBuilder. Startup first binds the framework's interfaces to this application's
 * implementations and then adds the Redis cache pieces. It then calls the logger, SQL Server and
 * validation setups, registers the limit validator manager, and returns the same builder for
 * chaining. The framework bindings use Register, while most Redis ones use RegisterIfNot, so a
 * Redis service registered before Startup keeps its earlier implementation.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Caches;
using Galbenia.Web.Common;
using Galbenia.Web.Handlers;
using Galbenia.Web.Printer;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Script.UI.Configurations;
using Castle.Core;
using Castle.DynamicProxy;
using Castle.MicroKernel.Registration;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations;
using TelriDor.Web.BillPublicService.GridConfigProvider;
using TelriDor.Web.BillPublicService.PanelConfigProvider;
using TelriDor.Web.Caches;
using TelriDor.Web.GalbeniaProvider;
using TelriDor.Web.Config.ControlsEx;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.FrameWorks.Caching.Redis;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Utils;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System.Web;

namespace TelriDor.Web
{
    public static class IocStartup
    {
        public static IApplicationBuilder Startup(this IApplicationBuilder builder)
        {

            UseGalbenia(builder);

            UseRedisCache(builder);


            builder.UseBusinessLogger();
            builder.UseSqlServer();
         
            builder.UseValidation();
            builder.UseLimitValidatorManager();

            return builder;
        }

        private static IApplicationBuilder UseLimitValidatorManager(this IApplicationBuilder app)
        {
            app.IocManager
                .Register<ILimitValidatorManager, LimitValidatorManager>();
            return app;
        }

        private static void  UseGalbenia(this IApplicationBuilder app)
        {
            app.IocManager.Register<IDbHelperCreator, SessionDbHelperCreator>();

            app.IocManager.Register<IHttpHandlerMonitor, HttpHandlerMonitor>();

            app.IocManager
                .Register<Galbenia.Web.UI.Grid.IGridConfigLimitProvider, GridConfigLimitProvider>();

            app.IocManager.Register<INumberDigitConfiguration, FxNumberColumnDigitConfiguration>();

            app.IocManager
             .Register<IConfigIdCreator, PageConfigIDCreator>();


            app.IocManager
                                    .Register<IGridConfigStoreProvider, GridCustomConfigStoreProvider>();

            app.IocManager
                                    .Register<IPanelConfigStoreProvider, PanelConfigDataBaseStore>();


            app.IocManager
                                   .Register<Galbenia.Web.Script.ILoginChecker, Authorizations.CustomLoginChecker>();
            app.IocManager
            .Register<IExceptionFriendly, CustomExceptionFriendly>();

            app.IocManager
                  .Register<Galbenia.Web.Script.IMethodIntercept, ControllerMethodIntercept>();


            app.IocManager
                 .Register<IPagerDataSourceCacheProvider, GalbeniaDataCacheProvider>();

            app.IocManager
                .Register<IPrinterWebHandler, PrinterWebHandlerProvider>();

            // This goes to the Castle container directly. With no ImplementedBy, the component is
            // the first type, ReportProvider, and that one component also answers for IReportInit
            // and IReportConfigInit. Windsor's default lifestyle makes it a single shared
            // instance.
            app.IocManager.IocContainer.Register(
                Component.For<
                    ReportProvider,
                    IReportInit, IReportConfigInit>()
                );

            app.IocManager
                   .Register<Galbenia.Web.UI.Grid.Formula.IFormulaProvider, CommonModules.Formula.FormulaProvider>();
        }

        private static void  UseRedisCache(this IApplicationBuilder app)
        {
            app.IocManager.RegisterIfNot<RedisCacheOptions>();
            // This is registered without the IfNot check and as a singleton, so the state and
            // client interfaces resolve to the same RedisCoreCacheState instance for the whole
            // application.
            app.IocManager.IocContainer.Register(Component.For<RedisCoreCacheState, IRedisState, IRedisCoreClient>().LifestyleSingleton());
            // Transient, so each resolve gives a new RedisCoreCache, unlike the singleton
            // registered above.
            app.IocManager.RegisterIfNot<IRedisCache, FrameWorks.Caching.Redis.RedisCoreCache>(DependencyLifeStyle.Transient);

            app.IocManager.RegisterIfNot<IRedisCacheSerializer, CacheDataResultSerializer>(DependencyLifeStyle.Transient);
            app.IocManager.RegisterIfNot<Galbenia.Web.Caches.IRedisCacheManager, FrameWorks.Caching.Redis.RedisCoreCacheManager>();
        }
    }
}
