using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Castle.DynamicProxy;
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
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using Galbenia.AutoMappers;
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
    public class CoreBuyStartModule : AppModule { }

    /// <summary>
    /// The purchase bills of the core modules (044 Application/Buy and Core/Buy): a purchase bill's
    /// and a purchase order's save as their app services take their domain services, the purchase
    /// bill's app service as its page resolves it, behind the licence, and the goods-exchange bill's
    /// refusal of a bill with nothing going out, and the purchase request import's save of each bill of a sheet.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class CoreModulesBuyTests
    {
        private class Answer : IInterceptor
        {
            private readonly Func<IInvocation, object> answer;
            public Answer(Func<IInvocation, object> answer) { this.answer = answer; }
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = answer(invocation);
        }

        // nothing listens on 127.0.0.1:1; a job ends at the SQL Server connection error
        private static readonly IDbContextFactory Database = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IDbContextFactory>(
            new Answer(_ => new DbContext("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false")));

        private static IocManager Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<CoreBuyStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            // as the program's start registers its logger and IocStartup its validation
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IBuyBillDomainService>()) app.Initialize();
            return ioc;
        }

        [Fact]
        public void APurchaseBillsSaveAndLoadReachTheAccountDatabase()
        {
            // as BuyBillAppService takes its domain service
            var buy = Boot().Resolve<IBuyBillDomainService>(new { dbContextFacotry = Database });

            // a saved bill's save first reads its audit state; an opening bill has none, and opens its save's transaction
            Assert.ThrowsAny<SqlException>(() => buy.Save(new BuyBillEntity { BillNumberId = 9, BillType = BillType.BUY_VCHTYPE, BillCode = "JH-1" }, true));
            Assert.ThrowsAny<SqlException>(() => buy.Save(new BuyBillEntity { BillNumberId = -1, BillType = BillType.BUY_VCHTYPE, BillCode = "JH-2", IsIni = true }, true));
            Assert.ThrowsAny<SqlException>(() => buy.LoadBill(9));
        }

        [Fact]
        public void APurchaseOrdersSaveReachesTheAccountDatabase()
        {
            // as BuyOrderBillAppService takes its domain service: a saved order's references are read first
            var order = Boot().Resolve<IBuyOrderBillDomainService>(new { dbContextFacotry = Database });

            Assert.ThrowsAny<SqlException>(() => order.Save(new BuyOrderBillEntity { BillNumberId = 9, BillType = BillType.BUYORDER_VCHTYPE, Billcode = "DD-1" }));
        }

        [Fact]
        public void APurchaseBillsSaveThroughItsPagesServiceReachesTheAccountDatabase()
        {
            var ioc = Boot();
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
            // the account database's server, as the program reads it from Script/acs.dat
            ConnectionUtils.AddConnection(new ConnectionConfig { ConfigId = "TelriDor_db__file0", ConnectionString = new ConnectionEntity { DBServer = "127.0.0.1,1", DBName = "fxmaster", DBUserName = "sa", DBPassword = "x" } });
            try
            {
                // the purchase bill page resolves the service by its interface; the save's licence check passes
                // while no one is online, and its input checks read the bill's user-defined fields
                var service = ioc.Resolve<IBuyBillAppService>();

                Assert.ThrowsAny<SqlException>(() => service.Save(new BuyBillInput { BillType = BillType.BUY_VCHTYPE, BillCode = "JH-3" }));
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void AGoodsExchangeBillNeedsGoodsGoingOutOnItsOutGrid()
        {
            var validator = new BuyGoodsExchangeBillDetailValidator(Database);

            var error = Assert.IsType<GridClassifyOrderedValidationResult>(Assert.Single(validator.Validate(new BuyGoodsExchange_SaveBillInput
            {
                BillType = BillType.BUYGOODS_EXCHANGE_VCHTYPE,
                DetailsOut = new List<BuyGoodsExchangeBillInputDetail>(),
                DetailsIn = new List<BuyGoodsExchangeBillInputDetail> { new BuyGoodsExchangeBillInputDetail() },
            })));
            // the first row of the out grid (1), on its product code
            Assert.Equal((1, 1, "出库表体：请选择出库商品", "usercode"), (error.InOrOut, error.Order, error.ErrorMessage, Assert.Single(error.MemberNames)));
        }

        [Fact]
        public void APurchaseRequestImportSavesEachBillOfItsSheetFromItsOwnEntity()
        {
            var saved = new List<BuyRequestBillEntity>();
            var domain = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IBuyRequestBillDomainService>(new Answer(call =>
            {
                saved.Add((BuyRequestBillEntity)call.Arguments[1]);
                return new ResultInfo();
            }));
            var rows = new List<ResultData> { new ResultData(), new ResultData() };

            new BuyRequestBillImportProvider(domain, new CreateMapper()).SaveExcelData(new List<WholeIndexModelDto>
            {
                new WholeIndexModelDto { DetailNum = 1, BillCode = "QG-1", BillType = (int)BillType.BUYREQUESTBILL_VCHTYPE },
                new WholeIndexModelDto { DetailNum = 1, BillCode = "QG-2", BillType = (int)BillType.BUYREQUESTBILL_VCHTYPE },
            }, rows);

            // two bills of the sheet, two entities: the first's save leaves nothing in the second
            Assert.Equal(new[] { "QG-1", "QG-2" }, saved.ConvertAll(a => a.BillCode));
            Assert.NotSame(saved[0], saved[1]);
            Assert.All(rows, a => Assert.Equal(0, a.ReturnID));
        }
    }
}
