using System;
using System.Collections.Generic;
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
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos;
using TelriDor.Web.CoreModules.Core;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.CoreModules.UI.Credence;
using TelriDor.Web.CoreModules.UI.Credence.PageParam;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using Galbenia.Web;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;
using GatherReduceBillPage = TelriDor.Web.CoreModules.UI.Arap.GatherReduceBill.GatherReduceBill;

namespace Enterprise.Tests.TelriDorCoreModules
{
    /// <summary>
    /// As the program's StartupModule, which names the core modules' module, with the domain module beside it
    /// </summary>
    [DependsOn(typeof(AppCoreModule), typeof(AppCoreDomainModule))]
    public class CoreUIArapStartModule : AppModule { }

    /// <summary>
    /// The receivable, payable, credence and expense pages of the core modules (045 Arap, Credence, Expense):
    /// a bill page's save through its web method and a credence list's query, behind the login, up to the
    /// account database.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class CoreModulesUIArapTests
    {
        private static void Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<CoreUIArapStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            // as the program's start registers its logger and the parameter validation the bill services are intercepted by
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IPaymentBillDomainService>()) app.Initialize();
        }

        /// <summary>
        /// Behind the login: the user put into the session as LoginService does once its licence check has passed
        /// </summary>
        private static void LogIn()
        {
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

        [Fact]
        public void AReceivableReduceBillSavedThroughItsPageReachesTheAccountDatabase()
        {
            Boot();
            LogIn();
            var page = new GatherReduceBillPage();
            var bill = new GatherReduceBillInput
            {
                BillNumberId = -1, BillType = page.BillTypes, BillCode = "SJ-1", IsIni = true, CID = 0,
                Details = new List<GatherReduceBillInputDetail>
                {
                    new GatherReduceBillInputDetail { __RowIndex = 0, FullName = "甲", Total = 60, NTotal = 60, NCompleteTotal = 0 },
                },
            };

            // the page's Save web method hands the bill to its app service, whose input checks read the bill
            // kind's user settings from the account database and end at the connection error
            Assert.Equal(BillType.GETMONEY_REDUCE_VCHTYPE, page.BillTypes);
            Assert.ThrowsAny<SqlException>(() => page.Save(bill));
        }

        [Fact]
        public void ABillsCredenceListIsQueriedFromTheAccountDatabase()
        {
            Boot();
            LogIn();
            // the credence page's grid asks for the bill's account lines at once (it skips no first query)
            var credence = new GDataSource(new AccountCredenceParam { BillNumberId = 9, BillType = (int)BillType.ACCOUNT_CREDENCE_VCHTYPE });
            Assert.ThrowsAny<SqlException>(() => credence.GetQuery());
        }
    }
}
