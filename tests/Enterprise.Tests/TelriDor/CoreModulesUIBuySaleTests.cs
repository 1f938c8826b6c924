using System;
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
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.Dtos;
using TelriDor.Web.CoreModules.Core;
using TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain;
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
using SaleBackBillPage = TelriDor.Web.CoreModules.UI.Sale.SaleBackBill.SaleBackBill;
using BuyQCItemsBillPage = TelriDor.Web.CoreModules.UI.Buy.BuyQCItemsBill.BuyQCItemsBill;
using BuyPQSendBillPage = TelriDor.Web.CoreModules.UI.Buy.BuyPQSendBill.BuyPQSendBill;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.CoreModules.UI.Expense.InComeBill;
using TelriDor.Web.CoreModules.UI.Expense.MoveMoneyBill;
using TelriDor.Web.CoreModules.UI.Sale.SaleBill;

namespace Enterprise.Tests.TelriDorCoreModules
{
    /// <summary>
    /// As the program's StartupModule, which names the core modules' module, with the domain module beside it
    /// </summary>
    [DependsOn(typeof(AppCoreModule), typeof(AppCoreDomainModule))]
    public class CoreUIBuySaleStartModule : AppModule { }

    /// <summary>
    /// The purchase and sale pages of the core modules (045 Buy, Sale): a sale return page's save through its
    /// web method and its full-modify check's query, behind the login, up to the account database, and the save's
    /// permission check; the quality-check report's delete right, the inspection send bill's audit rights, the
    /// other-income bill's page opened bare, the transfer bill's posting right and the sale bill's import right.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class CoreModulesUIBuySaleTests
    {
        private static void Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<CoreUIBuySaleStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            // as the program's start registers its logger and the parameter validation the bill services are intercepted by
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            // as the program's IocStartup registers the pages' permission checks
            if (!ioc.IsRegistered<ILimitValidatorManager>()) ioc.Register<ILimitValidatorManager, LimitValidatorManager>();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<ISaleBackBillDomainService>()) app.Initialize();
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
        public void ASaleReturnSavedThroughItsPageReachesTheAccountDatabase()
        {
            Boot();
            LogIn();
            var page = new SaleBackBillPage();

            // the page's bill is the sale return its permission check visits (45) and its queries name
            Assert.Equal(BillType.SALEBACK_VCHTYPE, page.BillTypes);
            // the page's Save web method hands the bill to its app service, whose input checks read the bill's
            // user-defined fields from the account database
            var bill = new SaleBackBillInput { BillNumberID = -1, BillType = page.BillTypes, BillCode = "XT-1", IsIni = true };
            Assert.ThrowsAny<SqlException>(() => page.Save(bill));
        }

        [Fact]
        public void ASaleReturnsFullModifyCheckQueriesTheAccountDatabase()
        {
            Boot();
            LogIn();
            // the page first looks the bill up among the posted sale returns
            Assert.ThrowsAny<SqlException>(() => new SaleBackBillPage().CanAllModify(9));
        }

        [Fact]
        public void ASaleReturnsSaveIsCheckedAgainstTheUsersSaveRight()
        {
            Boot();
            LogIn();
            var page = new SaleBackBillPage();
            // the Save web method's method authority (SaveDraft) goes to the page's permission check, which asks a new
            // bill for the sale return entry right: a user whose rights the account database does not give is refused
            var save = typeof(SaleBackBillPage).GetMethod("Save");
            var status = IocManager.Instance.Resolve<ILimitValidatorManager>()
                .InvokeMethod(page, save, new object[] { new SaleBackBillInput { BillNumberID = -1, BillType = BillType.SALEBACK_VCHTYPE } });
            Assert.Equal(LimitValidatorStatus.NonAuthority, status);
        }

        [Fact]
        public void AQualityCheckReportsDeleteIsCheckedAgainstTheUsersDeleteRight()
        {
            Boot();
            LogIn();
            // the DeleteBill web method asks the page's permission check for the delete right, which the account
            // database does not give this user, before the report and its rows are deleted
            var delete = typeof(BuyQCItemsBillPage).GetMethod("DeleteBill");
            var status = IocManager.Instance.Resolve<ILimitValidatorManager>()
                .InvokeMethod(new BuyQCItemsBillPage(), delete, new object[] { 9L, (int)BillType.BUY_VCHTYPE });
            Assert.Equal(LimitValidatorStatus.NonAuthority, status);
        }

        [Fact]
        public void AnInspectionSendBillsAuditAndReverseAuditAreCheckedAgainstTheUsersSaveAndModifyRights()
        {
            Boot();
            LogIn();
            var rights = IocManager.Instance.Resolve<ILimitValidatorManager>();
            // the Audit web method saves the bill as Save does, under the same method authority (SaveDraft): a new
            // bill asks the entry right, which the account database does not give this user
            var audit = typeof(BuyPQSendBillPage).GetMethod("Audit");
            var status = rights.InvokeMethod(new BuyPQSendBillPage(), audit, new object[] { new BuyPQSendBillInput { BillNumberID = -1 } });
            Assert.Equal(LimitValidatorStatus.NonAuthority, status);
            // the reverse audit asks the modify right, as the purchase QC bill's does
            var reverse = typeof(BuyPQSendBillPage).GetMethod("ReverseAudit");
            status = rights.InvokeMethod(new BuyPQSendBillPage(), reverse, new object[] { 9L, BillType.BUY_PQSENDBILL_VCHTYPE });
            Assert.Equal(LimitValidatorStatus.NonAuthority, status);
        }

        [Fact]
        public void AnOtherIncomeBillPageOpenedWithoutParametersIsJudgedByTheNewBillRight()
        {
            Boot();
            LogIn();
            // no page parameters: no opening-bill flag and no bill to visit, so the entry right decides, which the
            // account database does not give this user
            Assert.False(new InComeBillLimitValidator().Invoke(new DefaultLimitData { LimitEnum = InComeBillPagePowerItem.SeePage }));
        }

        [Fact]
        public void ATransferBillsPassIsCheckedAgainstTheUsersPostingRight()
        {
            Boot();
            LogIn();
            // the Pass web method's method authority (Pass) goes to the page's permission check, which asks for the
            // transfer posting right, which the account database does not give this user
            Assert.False(new MoveMoneyBillLimitValidator().Invoke(new DefaultLimitData { LimitEnum = MoveMoneyBillPagePowerItem.Pass }));
        }

        [Fact]
        public void ASaleBillsImportIsCheckedAgainstTheUsersImportRight()
        {
            Boot();
            LogIn();
            // outside the opening bills, the sale bill page's import asks for the sale bill import right, which the
            // account database does not give this user
            Assert.False(new SaleBillLimitValidator().Invoke(new DefaultLimitData { LimitEnum = SaleBillPagePowerItem.Import, PageParams = new SaleBillPageParams() }));
        }
    }
}
