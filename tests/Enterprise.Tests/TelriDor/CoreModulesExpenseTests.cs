using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using Castle.DynamicProxy;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Expense.BuyExpenseDistributionBill.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.BuyExpenseDistributionBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Application.Expense.SharedFeeBill.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.SharedFeeBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain;
using TelriDor.Web.CoreModules.Core.Expense.InComeBill.Validation;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.Models;
using Galbenia.Web;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorCoreModules
{
    /// <summary>
    /// As the program's StartupModule, which names the core modules' module
    /// </summary>
    [DependsOn(typeof(AppCoreModule))]
    public class CoreExpenseStartModule : AppModule { }

    /// <summary>
    /// The expense bills of the core modules (044 Application/Expense and Core/Expense): an expense
    /// bill's save and load as its app service calls them, and the rules the expense bills rest on
    /// (what an income bill may take against its total, a distribution's lower lines and a shared
    /// fee's amounts by account).
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class CoreModulesExpenseTests
    {
        private class Answer : IInterceptor
        {
            private readonly Func<object> answer;
            public Answer(Func<object> answer) { this.answer = answer; }
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = answer();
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
            var app = AppBootstrapper.Create<CoreExpenseStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            // as the program's start registers its logger
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IExpenseBillDomainService>()) app.Initialize();
            return ioc;
        }

        private static string Refusal(Action check) => Assert.Throws<BillHandleResultException>(check).HandleResult.Message;

        [Fact]
        public void AnExpenseBillsSaveAndLoadReachTheAccountDatabase()
        {
            // as ExpenseBillAppService takes its domain service
            var expense = Boot().Resolve<IExpenseBillDomainService>(new { dbContextFacotry = Database });

            // a bill's save first reads its audit state; an opening bill has none, and opens its save's transaction
            Assert.ThrowsAny<SqlException>(() => expense.Save(new ExpenseBillEntity { BillNumberID = 9, BillType = BillType.EXPENSE_VCHTYPE, BillCode = "FY-1" }));
            Assert.ThrowsAny<SqlException>(() => expense.Save(new ExpenseBillEntity { BillNumberID = -1, BillType = BillType.EXPENSE_VCHTYPE, BillCode = "FY-2", IsIni = true }));
            Assert.ThrowsAny<SqlException>(() => expense.LoadBill(9));
        }

        [Fact]
        public void AnIncomeBillTakesNoMoreThanItsTotalLessDiscountInItsOwnDirection()
        {
            Boot();
            void Check(decimal total, decimal taken, decimal discount, bool opening = false)
                => new InComeBillDomainValidator(Context(), new InComeBillEntity { NTotalMoney = total, NTotalInMoney = taken, NPreferenceMoney = discount, IsIni = opening }).CheckBillEnd(true, true);

            Check(100, 70, 30);
            Check(-100, -70, -30);
            Assert.Equal("系统控制单据上的收付款不能大于本单金额，请确认后重试!", Refusal(() => Check(100, 80, 30)));
            Assert.Equal("系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！", Refusal(() => Check(100, -1, 0)));
            Assert.Equal("系统控制单据上的收付款不能大于本单金额，请确认后重试！", Refusal(() => Check(-100, -80, -30)));
            Assert.Equal("系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！", Refusal(() => Check(-100, 1, 0)));
            // an opening bill is not held to it
            Check(100, 200, 0, opening: true);
        }

        [Fact]
        public void AnExpenseDistributionNeedsBothTablesAndAShareOnEveryLowerLine()
        {
            var validator = new BuyExpenseDistributionBillDetailValidator(Database);
            BuyExpenseDistributionBillInput Bill(params decimal?[] shares)
            {
                var bill = new BuyExpenseDistributionBillInput
                {
                    detailsin = new List<BuyExpenseDistributionBillFeeInputDetail> { new BuyExpenseDistributionBillFeeInputDetail() },
                    detailsout = new List<BuyExpenseDistributionBillBuyOrDerInputDetail>(),
                };
                for (int i = 0; i < shares.Length; i++)
                    bill.detailsout.Add(new BuyExpenseDistributionBillBuyOrDerInputDetail { __RowIndex = i, ShareFee = shares[i] });
                return bill;
            }

            Assert.Null(validator.Validate(Bill(5m, 0m)));
            Assert.Equal("请选择下表体明细", Assert.Single(validator.Validate(Bill())).ErrorMessage);
            var upperEmpty = Bill(5m);
            upperEmpty.detailsin.Clear();
            Assert.Equal("请选择上表体明细", Assert.Single(validator.Validate(upperEmpty)).ErrorMessage);

            // the missing share is reported on the lower (out) grid's row
            var missing = Assert.IsType<GridClassifyOrderedValidationResult>(Assert.Single(validator.Validate(Bill(5m, null))));
            Assert.Equal((1, 2, "出库表体：第2行出库单没有填写费用摊销金额！"), (missing.InOrOut, missing.Order, missing.ErrorMessage));
        }

        [Fact]
        public void ASharedFeesAmountsMustBeSetInTheirFeesDirectionAndAgreeByAccount()
        {
            var validator = new SharedFeeBillHeaderValidator
            {
                // branch, handler and department pass
                StypeValidator = Answering<IBillStypeValidator>(() => null),
                EtypeValidator = Answering<IBillETypeValidator>(() => null),
                DtypeValidator = Answering<IBillDTypeValidator>(() => null),
            };
            // fee account 1 shares 60 of its 100, account 2 all of its 40, over one source line
            SharedFeeBillInput Bill() => new SharedFeeBillInput
            {
                SID = 1, EID = 1, DID = 1,
                Details = new List<SharedFeeBillFeeDetailInput>
                {
                    new SharedFeeBillFeeDetailInput { __RowIndex = 0, FeeAID = 1, NexpenseTotal = 100, Total = 60 },
                    new SharedFeeBillFeeDetailInput { __RowIndex = 1, FeeAID = 2, NexpenseTotal = 40, Total = 40 },
                },
                SourceDetails = new List<SharedSourceBillDetailInput> { new SharedSourceBillDetailInput { __RowIndex = 0, Total = 100 } },
                FeeDetails = new List<SharedSourceFeeBillDetailInput>
                {
                    new SharedSourceFeeBillDetailInput { __RowIndex = 0, FeeAID = 1, TotalFee = 60 },
                    new SharedSourceFeeBillDetailInput { __RowIndex = 1, FeeAID = 2, TotalFee = 40 },
                },
            };
            string Refused(Action<SharedFeeBillInput> change)
            {
                var bill = Bill();
                change(bill);
                return Assert.Single(validator.Validate(bill)).ErrorMessage;
            }

            Assert.Null(validator.Validate(Bill()));
            Assert.Equal("“本次分摊本币金额”必须填写非0的数字", Refused(b => b.Details[1].Total = 0));
            Assert.Equal("“本币金额”和“本次分摊本币金额”填写值的方向必须一致，请确认后重试！", Refused(b => b.Details[0].NexpenseTotal = -100));
            // the same sum over other accounts is refused account by account
            Assert.Equal("本次分摊本币金额与费用分摊金额不一致，请重新填写", Refused(b => { b.FeeDetails[0].TotalFee = 50; b.FeeDetails[1].TotalFee = 50; }));
            Assert.Equal("本次费用分摊金额为0，请重新填写!", Refused(b => b.SourceDetails[0].Total = 0));
        }
    }
}
