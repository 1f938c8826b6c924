using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Session;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Microsoft.Data.SqlClient;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePlan;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.Save;
using TelriDor.Web.Models;
using Galbenia.Web;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;
using SelfMadePlanBillPage = TelriDor.Web.Manufacture.SelfMade.SelfMadePlan.SelfMadePlanBill;
using SubcontractMaterialBillPage = TelriDor.Web.Manufacture.Subcontract.SubcontractMaterial.SubcontractMaterialBill;

namespace Enterprise.Tests.TelriDorManufacture
{
    /// <summary>
    /// As the program's StartupModule, which names the manufacture module (048; it depends on 049's core module)
    /// </summary>
    [DependsOn(typeof(ManufactureModule))]
    public class Manufacture048gStartModule : AppModule { }

    /// <summary>
    /// The manufacture bill pages (048 SelfMade, Subcontract), behind the login: a self-made plan bill's and a
    /// subcontract material bill's save through their pages' web methods and their bill managers (049), up to the
    /// account database.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class Manufacture048gTests
    {
        private static void Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<Manufacture048gStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            if (!ioc.IsRegistered<ILimitValidatorManager>()) ioc.Register<ILimitValidatorManager, LimitValidatorManager>();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<ISelfMadeBillManager>()) app.Initialize();

            // behind the login: the user put into the session as LoginService does once its licence check has passed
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

        /// <summary>
        /// The save ends at the account database: thrown, or handed back as the result's message
        /// </summary>
        private static void ReachesTheDatabase(Func<BillResultOutput> save)
        {
            BillResultOutput result = null;
            var error = Record.Exception(() => result = save());
            // a refusal before the database (its validation's errors) fails here with those errors
            var message = error is SqlException || error?.InnerException is SqlException ? "establishing a connection to SQL Server"
                : error?.ToString() ?? result?.Result?.Message ?? string.Join(";", result?.Errors?.Select(e => e.ErrorMessage) ?? new string[0]);
            Assert.Contains("establishing a connection to SQL Server", message);
        }

        [Fact]
        public void ASelfMadePlanBillSavedThroughItsPageReachesTheAccountDatabase()
        {
            Boot();
            try
            {
                var page = new SelfMadePlanBillPage();
                Assert.Equal(BillType.SELFMADE_PLAYBILL_VCHTYPE, page.BillTypes);
                var bill = new SelfMadePlanOrderIndexDto { BillNumberID = -1, BillType = page.BillTypes, BillCode = "ZZXQ-1", BillDate = "2026-12-01", SID = 1, SFullName = "总部", WID = 1, WFullName = "一车间", EID = 5, EFullName = "张三", Maker = 5, MakerName = "张三", DID = 1, DFullName = "生产部", Details = new List<SelfMadePlanBillDetailDto> { new SelfMadePlanBillDetailDto() } };
                ReachesTheDatabase(() => page.Save(bill));
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void ASubcontractMaterialBillSavedThroughItsPageReachesTheAccountDatabase()
        {
            Boot();
            try
            {
                var page = new SubcontractMaterialBillPage();
                Assert.Equal(BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE, page.BillTypes);
                var bill = new SubcontractMaterialBillIndex_SaveDto { BillNumberID = -1, BillType = page.BillTypes, BillCode = "WXLL-1", BillDate = "2026-12-01", SID = 1, SFullName = "总部", DealBID = 2, DealBName = "加工户", EID = 5, EFullName = "张三", DID = 1, DFullName = "生产部", Maker = 5, MakerName = "张三" };
                ReachesTheDatabase(() => page.Save(bill));
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }
    }
}
