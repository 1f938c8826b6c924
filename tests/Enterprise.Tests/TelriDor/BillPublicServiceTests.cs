using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Castle.DynamicProxy;
using IocManager = Galbenia.Dependency.IocManager;
using DependencyLifeStyle = Galbenia.Dependency.DependencyLifeStyle;
using Galbenia.Web;
using Galbenia.Web.Caches.Configuration;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Auditing.AuditingReasons;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Costing;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.BillPublicService.RedWord;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.Caches;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Serial;
using Xunit;

namespace Enterprise.Tests.TelriDorBillPublicService
{
    /// <summary>
    /// As the program's StartupModule, which depends on the core and the bill public service
    /// </summary>
    [DependsOn(typeof(TorreNexCoreModule), typeof(TelriDorBillPublicServiceModules))]
    public class BillStartModule : AppModule { }

    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BillPublicServiceTests
    {
        // nothing listens on 127.0.0.1:1; the job ends at the SQL Server connection error
        private static IDbContext Database() => new DbContext("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false");

        /// <summary>
        /// Without a target, nothing stands behind the proxy, so each call ends in the interceptor.
        /// For example, Answering&lt;IDbContextFactory&gt;(i =&gt; Database()) hands back a fresh
        /// unreachable context from any factory method.
        /// </summary>
        private static T Answering<T>(Func<IInvocation, object> answer) where T : class
            => new ProxyGenerator().CreateInterfaceProxyWithoutTarget<T>(new Answer(answer));

        private class Answer : IInterceptor
        {
            /// <summary>
            /// The delegate sees the whole invocation (method and arguments) and decides that
            /// call's return value.
            /// </summary>
            private readonly Func<IInvocation, object> answer;
            public Answer(Func<IInvocation, object> answer) { this.answer = answer; }
            /// <summary>
            /// Proceed is never called, since the proxy has no target for the call to go on to.
            /// </summary>
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = answer(invocation);
        }

        /// <summary>
        /// A second registration of the same component in the shared container would clash, so
        /// NullLogger goes in only when no ILogger is there yet.
        /// </summary>
        private static void RegisterLogger()
        {
            if (!IocManager.Instance.IsRegistered<ILogger>())
                IocManager.Instance.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
        }

        [Fact]
        public void TheModuleInstallsTheBillServicesAndPostingReachesTheDatabase()
        {
            // The web and cache services are installed before the bootstrapper is created from
            // BillStartModule and its dependencies.
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<BillStartModule>();
            // The database factory and the session may already be registered by a test that booted
            // earlier in the same process; registering them again would clash.
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            RegisterLogger();
            // Initialization comes last, after the factory, the session and the logger are in the
            // container.
            app.Initialize();

            // The grid config cache gets a 23-hour sliding expiry from the module's configuration;
            // the panel cache only has to have a configurator.
            Assert.Equal(TimeSpan.FromHours(23), ioc.Resolve<ICachingConfiguration>().GetConfigurator("grid_ConfigDataCache").DefaultSlidingExpireTime);
            Assert.NotNull(ioc.Resolve<ICachingConfiguration>().GetConfigurator("Panel_ConfigDataCache"));
            // the audit modes by the names BillAuditingActionManager resolves them by
            Assert.IsType<StepAuditingWay>(ioc.Resolve<IBillAuditingWay>(nameof(AuditingModeType.StepAuditingWay)));
            Assert.IsType<DisorderAuditingWay>(ioc.Resolve<IBillAuditingWay>(nameof(AuditingModeType.DisorderAuditingWay)));
            Assert.IsType<SpecialAuditingWay>(ioc.Resolve<ISpecialAuditingWay>());

            // The draft names temporary index and detail tables. Passing it to the unreachable
            // database throws SqlException, which shows the post went as far as the database.
            var draft = new UpdateDraftEntity((int)BillType.SELFMADE_MATERIALBILL_VCHTYPE, 9) { IndexTableName = "#index", DetailsTableName = "#details" };
            Assert.Throws<SqlException>(() => ioc.Resolve<ISelfMadeBillPassService>().Pass_UpdateDraft(Database(), draft));
        }

        [Fact]
        public void PostingRefusesBillsUnderAuditOnly()
        {
            var validation = new BillIndexPassValidation();
            // Auditing and WaitAudit throw BillHandleResultException with the message the page
            // shows. AuditedPass and TurnDown, below, return without throwing.
            Assert.Equal("单据审核中，不能过账！", Assert.Throws<BillHandleResultException>(() => validation.Pass_CheckAuditState((int)IfAuditStatus.Auditing)).HandleResult.Message);
            Assert.Equal("单据待审核，不能过账！", Assert.Throws<BillHandleResultException>(() => validation.Pass_CheckAuditState((int)IfAuditStatus.WaitAudit)).HandleResult.Message);
            validation.Pass_CheckAuditState((int)IfAuditStatus.AuditedPass);
            validation.Pass_CheckAuditState((int)IfAuditStatus.TurnDown);
        }

        [Fact]
        public void AuditReasonsAreCheckedByTheProvidersThatKnowTheirKeys()
        {
            // The constructor argument is null, so GetAuditingReason can only succeed if it never
            // uses it.
            var reasons = new AuditingReasonsManager(null);
            var notChecked = new List<AuditingReasonSet>();
            foreach (AuditingReasonSet reason in Enum.GetValues(typeof(AuditingReasonSet)))
            {
                // None is skipped. Any other reason counts as unchecked when the provider returned
                // for it does not list the reason's own name among its ReasonKey() values.
                if (reason != AuditingReasonSet.None && Array.IndexOf(reasons.GetAuditingReason(reason).ReasonKey(), reason.ToString()) < 0)
                    notChecked.Add(reason);
            }
            // the sale price check is registered under 7 too, beside its own keys 18-20
            Assert.Equal(new[] { AuditingReasonSet.BillDiscountPrice }, notChecked);
        }

        [Fact]
        public void PriceAndStockReasonsPassABillWithNoProductLineWithoutAQuery()
        {
            var reasons = new AuditingReasonsManager(null);
            // a line with no product matches no price or stock row: the bill passes before the database
            var noProduct = new List<AuditingReasonDetailsParams> { new AuditingReasonDetailsParams { Qty = 1, MPrice = 5, MDiscountPrice = 5, MTaxPrice = 5 } };
            // These are the five price and stock reasons; each one is set up and executed the same
            // way.
            foreach (var reason in new[] { AuditingReasonSet.BillPtypeBuyPrice, AuditingReasonSet.BillPtypeSalePrice, AuditingReasonSet.BillPtypeSalePriceExceed, AuditingReasonSet.BillReferenceCostEquals, AuditingReasonSet.SuperiorStockLimit })
            {
                // The cast to the base class exposes the settable factory, reason entity and bill
                // data that Execute reads.
                var check = (AuditingReasonBase)reasons.GetAuditingReason(reason);
                // Any query would open the unreachable context and throw, so a plain false below
                // proves that no query ran.
                check.DBFactory = Answering<IDbContextFactory>(i => Database());
                check.ReasonEntity = new AuditingStepReasonEntity { ReasonKey = reason.ToString(), ReasonValue1 = "PreSalePrice1" };
                check.Data = new AuditingReasonParams { BillType = BillType.SALE_VCHTYPE, Details = noProduct };
                // False with a null dto means the reason did not fire, and the bill passes.
                Assert.False(check.Execute(out var dto), reason.ToString());
                Assert.Null(dto);
            }
        }

        [Fact]
        public void AQuantityInUnitsKeepsItsRemainderBesideAUnitWithoutARate()
        {
            var units = new List<Assistant>
            {
                new Assistant { AssistantUnit = "box", AssistantUnitRate = 12 },
                new Assistant { AssistantUnit = "pc", AssistantUnitRate = 1 },
                new Assistant { AssistantUnit = "set", AssistantUnitRate = 0 },
            };
            // Worked through: 25.5 gives 2 boxes of 12 (24), leaving 1.5 for "pc" at rate 1. "set"
            // has rate 0 and adds nothing, so the text is "2box1.5pc".
            Assert.Equal("2box1.5pc", new PTypeAsBillAppService(null).ConvertAssistant(25.5m, units));
        }

        /// <summary>
        /// The setting is mutable, so one manager can be checked with the maker-as-auditor option
        /// off and then on.
        /// </summary>
        private class Settings : IBillAuditingActionSettings
        {
            public bool EqMakerAsAutoAudit { get; set; }
        }

        [Fact]
        public void AuditingNeedsTheSettingTheMakerAndAnAuditRecord()
        {
            var settings = new Settings();
            var factory = Answering<IDbContextFactory>(i => null);
            // Every call on this domain service answers null, so no audit record is ever found.
            var noRecord = Answering<IBillAuditingDomainService>(i => null);
            var manager = new BillAuditingActionManager(null, settings, new TelriDorSession(), factory, noRecord);

            // With the setting off, a maker of 0 fails. After the setting is turned on, maker 5
            // still fails.
            Assert.True(manager.MakerAudit(new AuditingWayOfMakerParams { Maker = 0 }).IsFailure());
            settings.EqMakerAsAutoAudit = true;
            Assert.True(manager.MakerAudit(new AuditingWayOfMakerParams { Maker = 5 }).IsFailure());

            var result = manager.Execute(new AuditingWayParams { BillNumberID = 3, BillType = BillType.SALE_VCHTYPE, AuditStatus = 1 });
            // Execute answers FAILURE with the "no audit data" message once the domain service
            // returns no record.
            Assert.Equal(("FAILURE", "审核数据不存在"), (result.Code, result.Msg));
        }

        [Fact]
        public void BillCodesComeOnlyForABillTypeAndTheSeedIsSavedWithTheBill()
        {
            // The cache manager answers null to every call.
            var cache = Answering<ICacheDefineManager>(i => null);
            var codes = new BillCodeManager(null, new TelriDorSession(), NullLogger.Instance, cache);

            // A null entity and bill type 0 both give an empty code before any settings or cache
            // are read.
            Assert.Equal(string.Empty, codes.GetBillCode(null));
            Assert.Equal(string.Empty, codes.GetBillCode(new GetBillCodeEntity { BillType = 0 }));
            // bill numbering is off in the user settings
            Assert.Equal(string.Empty, codes.GetBillCode(new GetBillCodeEntity { BillType = BillType.SALE_VCHTYPE }));
            // the code procedure's @BillFlag: the flag letters of the bill's row
            Assert.Equal("AB2EKP", BillType.BUY_VCHTYPE.BillSettings(2));

            // An entity with BillNumberID -1 and a null context returns without error, so nothing
            // is written for it.
            codes.SaveSeed(new SaveSeedEntity(null) { BillNumberID = -1 });
            // With a real bill number, the seed save reaches the unreachable database. The failure
            // comes back as BillHandleResultException carrying the seed-failure message.
            var error = Assert.Throws<BillHandleResultException>(() => codes.SaveSeed(new SaveSeedEntity(Database()) { BillNumberID = 9, BillType = BillType.SALE_VCHTYPE, BillCode = "XS-1" }));
            Assert.Equal("单据编号种子数生成失败！", error.HandleResult.Message);
        }

        /// <summary>
        /// This is the smallest row type that SetSerialColumns can fill: an ID, a bill number, a
        /// serial, two remarks and the row order.
        /// </summary>
        private class Row : IBillSerialEntityAgreeOn
        {
            public int ID { get; set; }
            public long BillNumberID { get; set; }
            public string Serial { get; set; }
            public string Remarks1 { get; set; }
            public string Remarks2 { get; set; }
            public int ShowOrder { get; set; }
        }

        [Fact]
        public void SerialsBindToTheRowOfTheirOrderAndDirection()
        {
            // Both serials belong to detail 2, one outgoing (-1) and one incoming (1).
            var serials = new List<SerialDto>
            {
                new SerialDto { BillDetailID = 2, InOrOut = -1, Serial = "SN-OUT" },
                new SerialDto { BillDetailID = 2, InOrOut = 1, Serial = "SN-IN", Remarks1 = "new" },
            };
            var row = new Row { ShowOrder = 2 };
            // The row at ShowOrder 2 with direction 1 takes the incoming serial and its remark,
            // not the outgoing one.
            new SerialProvider().SetSerialColumns(serials, row, 1);
            Assert.Equal(("SN-IN", "new"), (row.Serial, row.Remarks1));

            var other = new Row { ShowOrder = 3, Serial = "kept" };
            // No serial matches ShowOrder 3, so the row keeps the serial it already had.
            new SerialProvider().SetSerialColumns(serials, other, 1);
            Assert.Equal("kept", other.Serial);
        }

        [Fact]
        public void AProductRowSentToThePageKeepsItsMainProduct()
        {
            var row = new global::TelriDor.Web.BillPublicService.Common.Dto.OutSearchPTypeDto { MainProductPID = 7 };
            // The page's serializer writes the property name in lower case, so the client reads
            // "mainproductpid".
            Assert.Contains("\"mainproductpid\":7", new global::Galbenia.Web.Ajax.JavaScriptSerializer().Serialize(row));
        }

        [Fact]
        public void ARowTakesTheNameOfItsAssignedReconciliationPartner()
        {
            var line = new global::TelriDor.Web.BillPublicService.Common.Dto.OutPtypeStockCargoAccountDto();
            var assigned = new global::TelriDor.Web.BillPublicService.Common.Dto.InSearchPTypeListInput { AssignDealBID = 3, AssignDealBName = "partner", AssignWFullName = "workshop" };
            // Only the line, the assigned input and the bill type are given; the other arguments
            // are null, so the partner name comes from the input alone.
            new PublicAppService(null, null).doSetPtypeRowBtypeInfo(line, assigned, null, null, null, BillType.SALE_VCHTYPE);
            Assert.Equal("partner", line.DealBName);
        }

        [Fact]
        public void AFullReturnCancelsTheOriginalCostAndAnyOtherTakesPriceTimesQuantity()
        {
            // The first line is the source (quantity 3, cost price 3.33, total 10). The empty
            // second line is the one whose cost is filled in.
            var lines = new List<BillDetailEntity> { new BillDetailEntity { BillNumberID = 1, BillType = 34, ID = 1, Qty = 3, CostPrice = 3.33m, CostTotal = 10 }, new BillDetailEntity() };
            var weighted = new WeightedCompute(IocManager.Instance, null, null, null);
            // At -3 (the whole source quantity) the total is the source total negated, -10, not
            // 3.33 × -3 = -9.99. At 3 it is 3.33 × 3 = 9.99. AVECompute gives the same -10.
            Assert.Equal(-10m, weighted.backBillGetRelativeCostPrice(lines, 34, 1, 1, -3, 1, new CostingInput())[1].CostTotal);
            Assert.Equal(9.99m, weighted.backBillGetRelativeCostPrice(lines, 34, 1, 1, 3, 1, new CostingInput())[1].CostTotal);
            Assert.Equal(-10m, new AVECompute(IocManager.Instance, null, null, null).backBillGetRelativeCostPrice(null, lines, 34, 1, 1, -3, 1, new CostingInput())[1].CostTotal);
        }

        /// <summary>
        /// This subclass overrides nothing, so RedWordCore runs exactly as the base provider
        /// defines it.
        /// </summary>
        private class SaleRedWord : RedWordBaseProvider { }

        [Fact]
        public void RedWordIsRefusedWhileTheAccountSetIsNotActive()
        {
            // The logger is registered first in case no earlier test in the process has put one
            // into the container.
            RegisterLogger();
            // no master database is configured here, so the account set counts as not active
            var error = Assert.Throws<BillHandleResultException>(() => new SaleRedWord().RedWordCore(new RedWordPageParams { BillnumberId = 9, BillType = BillType.SALE_VCHTYPE }, Database()));
            Assert.Equal("您的账套没有被激活，不允许红冲，请确认后重试！", error.HandleResult.Message);
        }

        [Fact]
        public void ACostingRunThatFailsOnItsThreadEndsAndThePollSeesItsEnd()
        {
            // The login sets up the session and container that the costing job reads.
            using var login = Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot.LoggedIn();
            IocManager.Instance.RegisterIfNot<ICostingConfig, global::TelriDor.Web.CostingReRun.CostingConfig>(DependencyLifeStyle.Transient); // as StartupModule does
            // ICostingCompute resolves to CostingCompute once CostingConfig is registered.
            Assert.IsType<CostingCompute>(IocManager.Instance.Resolve<ICostingCompute>());
            // the run's first query ends at the connection error; on its own thread, an escaping
            // exception would end the whole program
            dealThread.showProgress(new CostingInput { IfStart = 1, connectionString = "Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false" });
            // After the failed run has ended, the poll answers 100 and the shared progress field
            // is back at 0.
            Assert.Equal(100, dealThread.Start(new CostingInput { IfStart = 1 }));
            Assert.Equal(0, dealThread._costingProgress);
        }
    }
}
