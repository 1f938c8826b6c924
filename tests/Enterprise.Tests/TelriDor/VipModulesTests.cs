using System;
using System.Data.SqlClient;
using System.IO;
using Galbenia.Web;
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
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.VipModules.Application;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos;
using TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill;
using TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill.Dtos;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill.Dtos;
using TelriDor.Web.VipModules.Application.VipCardTypeSet.Dtos;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill.Domain;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill.Validation;
using TelriDor.Web.VipModules.Core.Billings.VipConsumeAdjustBill.Domain;
using TelriDor.Web.VipModules.UI;
using TelriDor.Web.VipModules.UI.VipCardTypeSet;
using TelriDor.Web.Core.Billings.Exceptions;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;

namespace Enterprise.Tests.TelriDorVipModules
{
    /// <summary>
    /// As the program's StartupModule, which names the VIP pages' module (AppVipUIModule brings
    /// AppVipModule in, and that its domain module and the common module)
    /// </summary>
    [DependsOn(typeof(AppVipUIModule))]
    public class VipStartModule : AppModule { }

    /// <summary>
    /// The VIP modules (023, 024, 025): the module chain, a consumption adjustment's save as its page
    /// calls it and a card type's save through its page, behind the login (the user is put into the
    /// session as LoginService does once its licence check has passed), the adjustment's input
    /// checks and the top-up's check of the money received.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class VipModulesTests
    {
        private static IocManager Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<VipStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            app.UseValidation(); // as the start's IocStartup does
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IVipConsumeAdjustBillDomainService>())
            {
                app.Initialize();
                // the pages' module after the app services' module its DependsOn names
                var order = app.Modules.Select(m => m.GetType()).ToList();
                Assert.True(order.IndexOf(typeof(AppVipModule)) < order.IndexOf(typeof(AppVipUIModule)));
            }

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
            return ioc;
        }

        private static VipConsumeAdjustBillInput Adjustment(decimal increase) => new VipConsumeAdjustBillInput
        {
            BillType = BillType.VIP_XFTZ_VCHTYPE,
            BillCode = "XFTZ-1",
            BillDate = "2024-05-06",
            Eid = 2,
            EFullName = "张三",
            CardNo = "V0001",
            Increase = increase,
            Reduction = 0,
        };

        [Fact]
        public void TheModulesInstallAsTheirChainsSayAndAConsumptionAdjustmentsSaveReachesTheDatabase()
        {
            var ioc = Boot();
            try
            {
                // AppVipModule depends on the domain module and the common module
                Assert.True(ioc.IsRegistered<IVipConsumeAdjustBillDomainService>());
                Assert.True(ioc.IsRegistered<Tallenex.Sdk.S3.IVoucherService>());
                var service = ioc.Resolve<IVipConsumeAdjustBillAppService>();
                service.Bind(BillType.VIP_XFTZ_VCHTYPE, null); // as its page does

                Assert.ThrowsAny<SqlException>(() => service.Save(Adjustment(50)));
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void ACardTypesSaveThroughItsPageSendsTheTypeAndItsPointTiersToTheAccountDatabase()
        {
            Boot();
            try
            {
                var card = new VipCardTypeSetDto
                {
                    Ntype = "a", Typename = "金卡", Discounttype = "1", Ifjf = "1", Validdate = 1, PointRules = 9999,
                    Centtomoneyset = new List<IntegralExchangeDto> { new IntegralExchangeDto { JfCent = 100, JfMoney = 10 } },
                };
                Assert.ThrowsAny<SqlException>(() => new VipCardTypeSetEdit().DealLxSet(card));
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void ATopUpsMoneyReceivedAndDiscountStayWithinItsAmount()
        {
            Boot();
            string Refusal(decimal total, decimal received, decimal discount)
            {
                var bill = new VipAddMoneyBillEntity { nTotalMoney = total, nTotalInMoney = received, nPreferenceMoney = discount };
                try { new VipAddMoneyBillDomainValidator(null, bill).CheckBillEnd(true, true); return null; }
                catch (BillHandleResultException e) { return e.HandleResult.Message; }
            }

            Assert.Null(Refusal(100, 80, 20));
            Assert.Equal("系统控制单据上的收付款不能大于本单金额，请确认后重试!", Refusal(100, 80, 30));
            Assert.Equal("系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！", Refusal(100, -1, 0));
            // a negative top-up is held to the same rule with the signs turned
            Assert.Null(Refusal(-100, -80, -20));
            Assert.Equal("系统控制单据上的收付款不能大于本单金额，请确认后重试！", Refusal(-100, -80, -30));
            Assert.Equal("系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！", Refusal(-100, 1, 0));
        }

        [Fact]
        public void AnAdjustmentOfNothingIsRefusedBeforeTheDatabase()
        {
            var ioc = Boot();
            try
            {
                var service = ioc.Resolve<IVipConsumeAdjustBillAppService>();
                service.Bind(BillType.VIP_XFTZ_VCHTYPE, null);

                var result = service.Save(Adjustment(0));

                Assert.Equal("调整金额不能为0！", result.Errors[0].ErrorMessage);
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void APointsExchangeBillThatWasNeverSavedIsRefusedAtItsAudit()
        {
            var ioc = Boot();
            try
            {
                // the service itself: its proxy first checks the bill's settings in the account database
                var service = new VipCreditsExchangeBillAppService(ioc.Resolve<global::TelriDor.Web.Core.Billings.IBillAppConfiguration>());

                var result = service.Auditing(new VipCreditsExchangeBillInput { BillCode = "JFD-1" });

                Assert.Equal("提交审核的单据必须已经保存", result.Result.Message);
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void ABatchTopUpThatWasNeverSavedIsRefusedAtItsAudit()
        {
            var ioc = Boot();
            try
            {
                var service = new VipAddMoneyBatchBillAppService(ioc.Resolve<global::TelriDor.Web.Core.Billings.IBillAppConfiguration>());

                var result = service.Auditing(new VipAddMoneyBatchBillInput { BillCode = "PLCZ-1" });

                Assert.Equal("提交审核的单据必须已经保存", result.Result.Message);
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }
    }
}
