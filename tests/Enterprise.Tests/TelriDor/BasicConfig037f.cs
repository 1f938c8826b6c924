using System;
using System.IO;
using System.Linq;
using Galbenia.Web;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Session;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.BasicConfigModules.Application;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Bank.Services;
using TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Edit;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;

namespace Enterprise.Tests.TelriDorBasicConfigPages
{
    /// <summary>
    /// As the program's StartupModule, which names the basic configuration pages' module beside the core module
    /// </summary>
    [DependsOn(typeof(TorreNexCoreModule), typeof(BasicConfigModule))]
    public class BasicConfigPagesStartModule : AppModule { }

    /// <summary>
    /// The basic configuration pages' module (037): it installs after the modules its DependsOn chain names,
    /// an opening stock's save through its page asks the account database whether the books are opened
    /// before anything else, and the basic-data pages' provider hands out services from one container per
    /// account database; behind the login (the user put into the session as LoginService does once its
    /// licence check has passed).
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class BasicConfigPagesTests
    {
        private static AppBootstrapper Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<BasicConfigPagesStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            app.UseValidation(); // as the start's IocStartup does
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.Initialize();

            var context = new DefaultHttpContext();
            var session = new DistributedSession(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())), Guid.NewGuid().ToString(), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true);
            context.Features.Set<ISessionFeature>(new SessionFeature { Session = session });
            HttpContextHelper.Configure(new HttpContextAccessor { HttpContext = context }, new EphemeralDataProtectionProvider());
            if (AppConfig.Current == null)
            {
                Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "settings"));
                new AppConfig().Init(); // as the program's start does
            }
            SessionManager.SetLoginInfo(new LoginUserInfo { CompanyID = 7, AccountID = 3, UserID = 5, DataBase = "erp_3", IsERP = 1, IsActived = 1 });
            // the account database's server, as the program reads it from Script/acs.dat; nothing listens on 127.0.0.1:1
            ConnectionUtils.AddConnection(new ConnectionConfig { ConfigId = "TelriDor_db__file0", ConnectionString = new ConnectionEntity { DBServer = "127.0.0.1,1", DBName = "fxmaster", DBUserName = "sa", DBPassword = "x" } });
            return app;
        }

        [Fact]
        public void TheModuleInstallsAfterItsChainAndAnOpeningStocksSaveFirstAsksWhetherTheBooksAreOpened()
        {
            var app = Boot();
            try
            {
                var order = app.Modules.Select(m => m.GetType()).ToList();
                Assert.True(order.IndexOf(typeof(AppBasicConfigDomainModule)) < order.IndexOf(typeof(AppBasicConfigModule)));
                Assert.True(order.IndexOf(typeof(AppBasicConfigModule)) < order.IndexOf(typeof(BasicConfigModule)));
                Assert.True(IocManager.Instance.IsRegistered<IIniStockAppService>());

                // the opening stock at a moving average, as its page posts it
                var page = new EditIni_Weighted();
                var input = new IniStockInput { PID = 3, KID = 1, Costing = 0, PtypeUnits = "1", Qty = 2, CostPrice = 5, CostTotal = 10 };

                // opening balances come before the books are opened: the save's first SQL is that check
                var reached = Assert.ThrowsAny<SqlException>(() => page.Save(input));
                Assert.Contains(nameof(EditIni_Weighted.CanModifyIni), reached.StackTrace);
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void TheBasicDataPagesProviderHandsOutServicesFromTheAccountDatabasesOwnContainer()
        {
            Boot();
            try
            {
                var provider = BasicConfigModuleDependencyProvider.Default;
                using (var banks = provider.GetService<IBankService>())
                {
                    Assert.IsType<BankService>(banks.Object);
                }
                // registrations and resolutions meet in one container for the session's database
                Assert.Same(provider.GetRegistrar(), provider.GetResovler());
                Assert.True(BasicConfigModuleDependencyProvider.IocManagers.ContainsKey(ConnectionUtils.GetSessionConnectionString));
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }
    }
}
