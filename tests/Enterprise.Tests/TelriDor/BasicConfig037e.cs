using System;
using System.IO;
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
using AccountSetPage = TelriDor.Web.BasicConfigModules.AccountSet.AccountSet;
using TelriDor.Web.BasicConfigModules.AccountSet;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock;
using TelriDor.Web.BasicConfigModules.Application.Services.Stock;
using TelriDor.Web.BasicConfigModules.Base.Stock;
using TelriDor.Web.BasicConfigModules.Base.Stock.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Stock.PageRefrences;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// As the program's StartupModule, which names the basic configuration pages' module (037)
    /// </summary>
    [DependsOn(typeof(BasicConfigModule))]
    public class BasicConfigPagesStartModule : AppModule { }

    /// <summary>
    /// The warehouse pages (037 Base/Stock) and the account set page (037 AccountSet), behind the login
    /// (the user put into the session as LoginService does once its licence check has passed): a
    /// warehouse's save and its list up to the account database, the warehouse's required name and code,
    /// and the account set's save refusing empty data before it reads the account list on the master
    /// database.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class BasicConfigPagesTests
    {
        private static void Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<BasicConfigPagesStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IStockAppService>()) app.Initialize();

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
        }

        private static SaveStockInput Warehouse(string fullName, string userCode) => new SaveStockInput { FullName = fullName, UserCode = userCode, Parid = "00000" };

        [Fact]
        public void AWarehousesSaveThroughItsPageAndItsListReachTheAccountDatabase()
        {
            Boot();
            try
            {
                // the page's Save web method hands the warehouse to its app service, which adds it
                SaveStockOutput saved = null;
                var error = Record.Exception(() => saved = new StockList().Save(Warehouse("主仓库", "K01")));
                Assert.Contains("establishing a connection to SQL Server", error?.Message ?? saved.Message);
                // the list page's grid (which opens empty) runs the warehouse list procedure when queried
                Assert.ThrowsAny<SqlException>(() => new StockListPagerDataSource(new StockListPageParams()).QueryData);
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void AWarehouseWithoutNameOrCodeIsRefusedBeforeTheDatabase()
        {
            Boot();
            try
            {
                var warehouses = IocManager.Instance.Resolve<IStockAppService>();
                var refused = warehouses.SaveStock(Warehouse("", "K01"));
                Assert.Equal((-1, "名称不能为空!"), (refused.Id, refused.Message));
                Assert.Equal("编号不能为空!", warehouses.SaveStock(Warehouse("主仓库", null)).Message);
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void AnAccountSetsSaveRefusesNoDataAndAnEmptyNameOrCodeAndOtherwiseReadsTheAccountList()
        {
            Boot();
            try
            {
                var page = new AccountSetPage();

                var refused = page.DoSave(null);
                Assert.Equal((-1, "传入数据不能为空！"), (refused.Code, refused.Message));
                refused = page.DoSave(new AccountSetSaveDto { AccountName = "", AccountCode = "001" });
                Assert.Equal((-1, "账套名称或账套编号不能为空！"), (refused.Code, refused.Message));
                refused = page.DoSave(new AccountSetSaveDto { AccountName = "总账套", AccountCode = null });
                Assert.Equal("账套名称或账套编号不能为空！", refused.Message);
                // the session's account database is looked up in the master database's account list first
                Assert.ThrowsAny<SqlException>(() => page.DoSave(new AccountSetSaveDto { AccountName = "总账套", AccountCode = "001", AccountActive = 1, AccountDisplay = 1 }));
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }
    }
}
