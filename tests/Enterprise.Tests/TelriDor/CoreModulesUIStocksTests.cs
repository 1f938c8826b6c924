using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.IO;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Session;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Stocks.LendBill;
using TelriDor.Web.CoreModules.Application.Stocks.LendBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.LoseBill;
using TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos;
using TelriDor.Web.CoreModules.UI.Stocks.LendBill;
using TelriDor.Web.CoreModules.UI.Stocks.LoseBill;
using TelriDor.Web.CoreModules.UI.Stocks.PacketBill;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using Galbenia.Web;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using NullLogger = TelriDor.NullLogger;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using TelriDorSession = TelriDor.TelriDorSession;

namespace Enterprise.Tests.TelriDorCoreModules
{
    /// <summary>
    /// As the program's StartupModule, which names the core modules' module
    /// </summary>
    [DependsOn(typeof(AppCoreModule))]
    public class CoreUIStocksStartModule : AppModule { }

    /// <summary>
    /// The stock bill pages of the core modules (045 Stocks): a loss bill's and a lend bill's save
    /// through their pages' web methods, behind the login, and the rules the lend bill's save and the
    /// assembly template's page check without the database.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class CoreModulesUIStocksTests
    {
        private class Recorder : ILogger
        {
            public Exception Error;
            public bool IsEnabeld(LogLevel level) => true;
            public string Log(LogLevel level, LogData logData) => string.Empty;
            public string Log(LogLevel level, string msg, Exception e) { Error = e; return "1"; }
        }

        private static void LoggedIn()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<CoreUIStocksStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<ILoseBillAppService>()) app.Initialize();

            // behind the login: the user is put into the session as LoginService does once its licence check has passed
            var context = new DefaultHttpContext();
            context.Features.Set<ISessionFeature>(new SessionFeature { Session = new DistributedSession(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())), Guid.NewGuid().ToString(), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true) });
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

        [Fact]
        public void ALossBillsSaveThroughItsPageReachesTheAccountDatabase()
        {
            LoggedIn();
            try
            {
                // the page binds its app service to the loss bill's type, as its Save web method sends it on
                var page = new LoseBill();
                Assert.Equal(BillType.LOSE_VCHTYPE, page.BillTypes);

                Assert.ThrowsAny<SqlException>(() => page.Save(new LoseBillInput { BillType = BillType.LOSE_VCHTYPE, BillCode = "BS-1" }));
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void ALendBillsSaveThroughItsPageReachesTheAccountDatabase()
        {
            LoggedIn();
            try
            {
                // lend, lend-back, borrow, borrow-back, stock allot, estimated stock-in and stock-out bills save their stock index alike
                var page = new LendBill();
                var log = new Recorder();
                ((LendBillAppService)page.LendBillAppService).Logger = log;

                var result = page.Save(new LendBillInput { BillNumberID = -1, BillType = BillType.LEND_VCHTYPE });

                Assert.StartsWith("单据保存失败！", result.Result.Message);
                Assert.IsAssignableFrom<SqlException>(log.Error);
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void ALendBillsInputItsValidationRefusedComesBackAsItsErrorsBeforeTheDatabase()
        {
            LoggedIn();
            try
            {
                var input = new LendBillInput { BillNumberID = -1, BillType = BillType.LEND_VCHTYPE };
                input.Errors.Add(new ValidationResult("请选择借出仓库", new[] { "KID" }));

                var result = new LendBill().Save(input);

                Assert.Equal("请选择借出仓库", Assert.Single(result.Errors).ErrorMessage);
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void AnAssemblyTemplateNeedsAProductToMakeOnItsInGrid()
        {
            var validator = new OperateProduceModelDetailValidator(null);

            var error = Assert.IsType<GridClassifyOrderedValidationResult>(Assert.Single(validator.Validate(new OperateProduceModelInput
            {
                details1 = new List<OperateProduceModelDetail>(),
                details2 = new List<OperateProduceModelDetail> { new OperateProduceModelDetail() },
            })));
            // the first row of the in grid (0), on its product code
            Assert.Equal((0, 1, "入库表体：请选择生成商品", "usercode"), (error.InOrOut, error.Order, error.ErrorMessage, Assert.Single(error.MemberNames)));
        }
    }
}
