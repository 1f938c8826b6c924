using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.ComponentModel.DataAnnotations;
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
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Arap.ChargeOffBill;
using TelriDor.Web.CoreModules.Application.Arap.ChargeOffBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.ChargeOffBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Application.Arap.GatherAddBill;
using TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill;
using TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill;
using TelriDor.Web.CoreModules.Application.Arap.PayAddBill;
using TelriDor.Web.CoreModules.Application.Arap.PayReduceBill;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeAddBill;
using TelriDor.Web.CoreModules.Application.Arap.ProcessingFeeReduceBill;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice.Validation;
using TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Domain;
using TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Validation;
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation;
using TelriDor.Web.CoreModules.Core;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Result;
using TelriDor.Web.Models;
using Galbenia.Web;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;
using ReceiptSettledBill = TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain.CompleteTotalByBillEntity;

namespace Enterprise.Tests.TelriDorCoreModules
{
    /// <summary>
    /// As the program's StartupModule, which names the core modules' module, with the domain module beside it
    /// </summary>
    [DependsOn(typeof(AppCoreModule), typeof(AppCoreDomainModule))]
    public class CoreArapStartModule : AppModule { }

    /// <summary>
    /// The receivable and payable bills of the core modules (044 Application/Arap and Core/Arap): their
    /// app services as the bill pages resolve them, a payment's save, post and load, an opening bill's
    /// totals worked out on the way to its save, and the rules the bills rest on (what settles against
    /// what, a charge-off within the outstanding amount, a bill submitted for audit only once saved).
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class CoreModulesArapTests
    {
        private class Answer : IInterceptor
        {
            private readonly Func<object> answer;
            public Answer(Func<object> answer) { this.answer = answer; }
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = answer();
        }

        private class Recorder : ILogger
        {
            public Exception Error;
            public bool IsEnabeld(LogLevel level) => true;
            public string Log(LogLevel level, LogData logData) => string.Empty;
            public string Log(LogLevel level, string msg, Exception e) { Error = e; return "1"; }
        }

        private static T Answering<T>(Func<object> answer) where T : class
            => new ProxyGenerator().CreateInterfaceProxyWithoutTarget<T>(new Answer(answer));

        // nothing listens on 127.0.0.1:1; a job ends at the SQL Server connection error
        private static IDbContext Context() => new DbContext("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false");

        private static readonly IDbContextFactory Database = Answering<IDbContextFactory>(() => Context());

        private static IocManager Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<CoreArapStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            // as the program's start registers its logger and the parameter validation the bill services are intercepted by
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IPaymentBillDomainService>()) app.Initialize();
            return ioc;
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

        private static string Refusal(Action check) => Assert.Throws<BillHandleResultException>(check).HandleResult.Message;

        [Fact]
        public void TheBillPagesAppServicesResolveAndAPaymentsSavePostAndLoadReachTheAccountDatabase()
        {
            var ioc = Boot();
            // each bill page takes its app service by its interface
            Assert.IsAssignableFrom<PaymentBillAppService>(ioc.Resolve<IPaymentBillAppService>());
            Assert.IsAssignableFrom<GatheringBillAppService>(ioc.Resolve<IGatheringBillAppService>());
            Assert.IsAssignableFrom<PayAddBillAppService>(ioc.Resolve<IPayAddBillAppService>());
            Assert.IsAssignableFrom<PayReduceBillAppService>(ioc.Resolve<IPayReduceBillAppService>());
            Assert.IsAssignableFrom<GatherAddBillAppService>(ioc.Resolve<IGatherAddBillAppService>());
            Assert.IsAssignableFrom<GatherReduceBillAppService>(ioc.Resolve<IGatherReduceBillAppService>());
            Assert.IsAssignableFrom<ChargeOffBillAppService>(ioc.Resolve<IChargeOffBillAppService>());
            Assert.IsAssignableFrom<PreSettleBillAppService>(ioc.Resolve<IPreSettleBillAppService>());
            Assert.IsAssignableFrom<PreSettlePayBillAppService>(ioc.Resolve<IPreSettlePayBillAppService>());
            Assert.IsAssignableFrom<ProcessingFeeAddBillAppService>(ioc.Resolve<IProcessingFeeAddBillAppService>());
            Assert.IsAssignableFrom<ProcessingFeeReduceBillAppService>(ioc.Resolve<IProcessingFeeReduceBillAppService>());

            // as PaymentBillAppService takes its domain service: the save reads the bill's audit state, then opens its transaction
            var payment = ioc.Resolve<IPaymentBillDomainService>(new { dbContextFacotry = Database });
            PaymentBillEntity Bill() => new PaymentBillEntity { BillNumberId = 9, BillType = BillType.PAYMENT_VCHTYPE, BillCode = "FK-1" };
            Assert.ThrowsAny<SqlException>(() => payment.Save(Bill()));
            Assert.ThrowsAny<SqlException>(() => payment.Pass(Bill()));
            Assert.ThrowsAny<SqlException>(() => payment.LoadBill(9));
        }

        [Fact]
        public void AnOpeningBillsTotalsAndSettleStateAreWorkedOutBeforeItsSaveReachesTheDatabase()
        {
            // the service's own class, as the container builds it; its save joins the domain service
            var service = Boot().Resolve<GatherReduceBillAppService>();
            LogIn();
            var log = new Recorder();
            service.Logger = log;
            var bill = new GatherReduceBillInput
            {
                BillNumberId = -1, BillType = BillType.GETMONEY_REDUCE_VCHTYPE, BillCode = "SJ-1", IsIni = true, CID = 0, Comment = "期初",
                Details = new List<GatherReduceBillInputDetail>
                {
                    new GatherReduceBillInputDetail { __RowIndex = 0, FullName = "甲", Total = 60, NTotal = 60, NCompleteTotal = 30 },
                    new GatherReduceBillInputDetail { __RowIndex = 1, FullName = "乙", Total = 40, NTotal = 40, NCompleteTotal = 0 },
                },
            };

            // the opening bill opens its save's transaction and ends at the connection error, reported as an exception
            Assert.Equal(MsgType.Exception, service.Save(bill).Result.Type);
            Assert.True(log.Error is SqlException, log.Error?.ToString());
            // totals are the lines' sums; part of it settled makes the bill settled by bill, in part
            Assert.Equal((100m, 100m, (decimal?)30m), (bill.TotalMoney, bill.NTotalMoney, bill.NCompleteTotal));
            Assert.Equal(((int?)1, (int?)1), (bill.SettleStyle, bill.SettleState));
            Assert.Equal((decimal?)30m, bill.Details[0].IniNCompleteTotal);
        }

        [Fact]
        public void APaymentSettlesBillsOrGoodsOnlyAsItsLinesAllow()
        {
            var validator = new PaymentBillDetailValidator(Database) { AtypeValidator = Answering<IBillATypeValidator>(() => null) };
            PaymentBillInput Bill(int settle, params decimal?[] payments)
            {
                var bill = new PaymentBillInput
                {
                    SettleStyle = settle, NPreferenceMoney = 5,
                    Details = new List<PaymentBillDetailInput>(),
                    billDetails = new List<CompleteTotalByBillInput> { new CompleteTotalByBillInput { __RowIndex = 0, BillType = 34, NCompleteTotal = 100 } },
                    GoodsDetails = new List<CompleteTotalByGoodsInput> { new CompleteTotalByGoodsInput { __RowIndex = 0, BillType = 34, CompleteQTY = 2 } },
                };
                for (int i = 0; i < payments.Length; i++)
                    bill.Details.Add(new PaymentBillDetailInput { __RowIndex = i, AID = 1, UserCode = "1002", FullName = "银行", NTotal = payments[i] });
                return bill;
            }
            ValidationResult Refused(PaymentBillInput bill) => Assert.Single(validator.Validate(bill));

            // payments and the preference money cover the bills settled
            Assert.Null(validator.Validate(Bill(1, 60, 35)));
            Assert.Equal("付款单付款金额与优惠金额之和小于单据结算金额，不能结算", Refused(Bill(1, 60, 30)).ErrorMessage);
            // a bill settled must carry an amount; the error is placed on the bill settlement grid
            var unsettled = Bill(1, 95);
            unsettled.billDetails[0].NCompleteTotal = 0;
            var onGrid = Assert.IsType<GridClassifyOrderedValidationResult>(Refused(unsettled));
            Assert.Equal((3, 1, "单据结算表体：本次结算金额不能为0"), (onGrid.InOrOut, onGrid.Order, onGrid.ErrorMessage));
            // only a bill settled line by line may pay nothing; the error is placed on the payment grid
            Assert.Null(validator.Validate(Bill(1, 0, 95)));
            var unpaid = Assert.IsType<GridClassifyOrderedValidationResult>(Refused(Bill(0, 0m)));
            Assert.Equal((2, 1, "付款表体：付款明细第1行没有填写原币金额！"), (unpaid.InOrOut, unpaid.Order, unpaid.ErrorMessage));

            // goods are settled with a quantity, and never against a charge-off bill
            Assert.Null(validator.Validate(Bill(2, 50)));
            var chargeOff = Bill(2, 50);
            chargeOff.GoodsDetails[0].BillType = (int)BillType.WLCancelAfterVerification;
            Assert.Equal("往来核销单不支持按商品结算", Refused(chargeOff).ErrorMessage);
            var payableAdd = Bill(2, 50);
            payableAdd.GoodsDetails[0].BillType = (int)BillType.PUTMONEY_ADD_VCHTYPE;
            // a payable-add bill is settled by bill only; the line's row goes with the message
            var byBillOnly = Assert.IsType<OrderedValidationResult>(Refused(payableAdd));
            Assert.Equal((1, "商品结算明细第{0}只能按单结算"), (byBillOnly.Order, byBillOnly.ErrorMessage));
        }

        [Fact]
        public void AWholeBillInvoiceRefusesALaterLineThatTakesNoSourceBill()
        {
            var validator = new InvoiceBillValidator(Database)
            {
                StypeValidator = Answering<IBillStypeValidator>(() => new List<ValidationResult>()),
                BtypeValidator = Answering<IBillBTypeValidator>(() => new List<ValidationResult>()),
                EtypeValidator = Answering<IBillETypeValidator>(() => new List<ValidationResult>()),
                DtypeValidator = Answering<IBillDTypeValidator>(() => new List<ValidationResult>()),
            };
            // the first line takes a sale bill and passes; the second takes none
            var invoice = new Bill_InvoiceIndexInput
            {
                MakeOutMode = 1,
                Details = new List<Bill_InvoiceWithBillIndex>
                {
                    new Bill_InvoiceWithBillIndex { __RowIndex = 0, FromBillNumberID = 5, FromBillType = 11, NInvoiceMoney = 10 },
                    new Bill_InvoiceWithBillIndex { __RowIndex = 1, FromBillType = 11, NInvoiceMoney = 10 },
                },
            };
            Assert.Equal("按整单开票情况下，必须引入相关单据！", Assert.Single(validator.Validate(invoice)).ErrorMessage);
        }

        [Fact]
        public void AChargeOffStaysWithinEachLinesOutstandingAmountAndAReceiptSettlesInItsOwnCurrency()
        {
            Boot();
            void ChargeOff(decimal outstanding, decimal settled, decimal inOutstanding = 80, decimal inSettled = 80)
                => new ChargeOffBillDomainValidator(Context(), new ChargeOffBillEntity
                {
                    Detailsout = new List<ChargeOffBillDetailEntity> { new ChargeOffBillDetailEntity { __RowIndex = 0, BillNumberID = -1, UnnCompleteTotal = outstanding, NChargeOffTotal = settled } },
                    Detailsin = new List<ChargeOffBillDetailTwoEntity> { new ChargeOffBillDetailTwoEntity { __RowIndex = 1, BillNumberID = -1, UnnCompleteTotal = inOutstanding, NChargeOffTotal = inSettled } },
                }).CheckBillDetails(true, true);

            ChargeOff(100, 100);
            ChargeOff(-50, -30);
            Assert.Equal("单据结算明细第【1】行结算金额不能大于未结算金额!", Refusal(() => ChargeOff(100, 120)));
            Assert.Equal("单据结算明细第【1】行未结算金额大于0，本次结算金额不能小于等于0!", Refusal(() => ChargeOff(100, 0)));
            Assert.Equal("单据结算明细第【1】行结算金额不能小于未结算金额!", Refusal(() => ChargeOff(-50, -60)));
            // the incoming lines are held to the same rule
            Assert.Equal("单据结算明细第【2】行结算金额不能大于未结算金额!", Refusal(() => ChargeOff(100, 100, -80, 10)));
            // a transfer charge-off (neither type 0 nor 1) may come with no incoming lines
            Assert.Null(new ChargeOffBillDetailValidator(Database).Validate(new ChargeOffBillInput
            {
                ChargeOffType = 2, ChargeOffBID = 4, CID = 1, NTotalMoney = 50,
                Detailsout = new List<ChargeOffBillInputDetail> { new ChargeOffBillInputDetail { BID = 4, CID = 1, NChargeOffTotal = 50, UnnCompleteTotal = 100 } },
            }));

            // a receipt settling bills takes them in its own currency
            var receipt = new GatheringBillEntity
            {
                SettleStyle = 1, CID = 1,
                Details = new List<GatheringBillDetailEntity> { new GatheringBillDetailEntity { NTotal = 100 } },
                BillDetails = new List<ReceiptSettledBill> { new ReceiptSettledBill { BillType = 11, CID = 2, NCompleteTotal = 100 } },
            };
            Assert.Equal("表头币种与结算单据币种不一致!", Refusal(() => new GatheringBillDomainValidator(Context(), receipt).CheckGatheringBillReBalance()));
        }

        [Fact]
        public void ABillIsSubmittedForAuditOnlyOnceSaved()
        {
            var service = Boot().Resolve<PreSettlePayBillAppService>();
            var missing = service.Auditing(null).Result;
            Assert.Equal((MsgType.WithError, "数据异常：PreSettlePayBillInput"), (missing.Type, missing.Message));
            var unsaved = service.Auditing(new PreSettlePayBillInput { BillNumberId = 0 }).Result;
            Assert.Equal((MsgType.WithError, "提交审核的单据必须已经保存"), (unsaved.Type, unsaved.Message));
            // a bill never saved has no number at all
            var numberless = Boot().Resolve<ChargeOffBillAppService>().Auditing(new ChargeOffBillInput()).Result;
            Assert.Equal((MsgType.WithError, "提交审核的单据必须已经保存"), (numberless.Type, numberless.Message));
        }
    }
}
