using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Castle.DynamicProxy;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.RetailBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.RetailBill.Validation;
using TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain;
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
    public class CoreSaleStartModule : AppModule { }

    /// <summary>
    /// The sale bills of the core modules (011 Sale, 044 Application/Sale and Core/Sale): a sale
    /// bill's and a sale return's jobs as their app services call the domain services, and the
    /// rules the sale bills rest on (what a sale order's row must carry, what a retail slip must take
    /// in cash, where an exchange reports its missing goods).
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class CoreModulesSaleTests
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
            var app = AppBootstrapper.Create<CoreSaleStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            // the program's log, as the other module tests stand it in
            if (!ioc.IsRegistered<ILogger>()) ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<ISaleBillDomainService>()) app.Initialize();
            return ioc;
        }

        [Fact]
        public void ASaleBillsSaveAndLoadReachTheAccountDatabase()
        {
            // as SaleBillAppService takes its domain service
            var sale = Boot().Resolve<ISaleBillDomainService>(new { dbContextFacotry = Database });

            // a save first reads the bill's audit state
            Assert.ThrowsAny<SqlException>(() => sale.Save(new SaleBillEntity { BillNumberId = 9, BillType = BillType.SALE_VCHTYPE, BillCode = "XS-1" }, true));
            Assert.ThrowsAny<SqlException>(() => sale.LoadBill(9));
        }

        [Fact]
        public void ASaleReturnsSaveImportAndPrintReachTheAccountDatabase()
        {
            var back = Boot().Resolve<ISaleBackBillDomainService>(new { dbContextFacotry = Database });
            var bill = new SaleBackBillEntity { BillNumberId = -1, BillType = BillType.SALEBACK_VCHTYPE, BillCode = "XT-1" };

            Assert.ThrowsAny<SqlException>(() => back.Save(bill));
            // the import and the batch print run on the caller's context
            Assert.ThrowsAny<SqlException>(() => back.ImportBill(Context(), bill));
            Assert.ThrowsAny<SqlException>(() => back.BacthPrintBill(9, Context()));
        }

        [Fact]
        public void ARetailSlipTakesInCashItsTotalLessDiscount()
        {
            Boot();
            void Check(decimal total, decimal taken, int checkIndex = 0, decimal homeTotal = decimal.MinValue)
                => new RetailBillDomainValidator(Context(), new RetailBillEntity
                {
                    Rate = 1,
                    TotalMoney = homeTotal == decimal.MinValue ? total : homeTotal, NTotalMoney = total,
                    TotalInMoney = taken, NTotalInMoney = taken,
                    CheckIndex = checkIndex,
                }).CheckBillEnd(true, true);

            Check(100, 100);
            // short of it, the slip asks to confirm, and the confirmed retry (-999) passes
            var shortOf = Assert.Throws<BillHandleResultException>(() => Check(100, 90)).HandleResult;
            Assert.Equal((MsgType.WithBillConfirm, -999, "收现金额不足\n\n"), (shortOf.Type, shortOf.SkipOrder, shortOf.Message));
            Check(100, 90, checkIndex: -999);
            // a return slip gives cash back, never takes it
            Assert.Equal("系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！",
                Assert.Throws<BillHandleResultException>(() => Check(-100, 1)).HandleResult.Message);
            // in the home currency both totals agree
            Assert.Equal("单据币种为人民币，但原币合计与本币合计不等，不能保存！",
                Assert.Throws<BillHandleResultException>(() => Check(100, 100, homeTotal: 99)).HandleResult.Message);
        }

        [Fact]
        public void ASaleOrdersRowNeedsItsQuantityPricesAndAmountsItsDiscountAndATaxUnderAHundred()
        {
            // product, warehouse and location pass; the row's unit is set and its product is not looked up
            var validator = new SaleOrderBillDetailValidator(Database)
            {
                PTypeValidator = Answering<IBillPTypeValidator>(() => null),
                StockValidator = Answering<IBillStockValidator>(() => null),
                CargoValidator = Answering<IBillCargoValidator>(() => null),
            };
            string Refused(Action<SaleOrderBillInputDetail> change)
            {
                var row = new SaleOrderBillInputDetail
                {
                    UserCode = "P1", UID = 1, MUID = 1, MQty = 2, NMPrice = 10, NMTaxPrice = 11.3m, NMDiscountPrice = 10,
                    Discount = 1, Tax = 13, NTotal = 20, NDiscountTotal = 20, NTaxTotal = 22.6m, ReachDate = "2024-01-02",
                };
                change(row);
                var errors = validator.Validate(new SaleOrder_SaveBillInput { BillType = BillType.SALEORDER_VCHTYPE, BillDate = "2024-01-01", Details = new List<SaleOrderBillInputDetail> { row } });
                return errors == null ? null : Assert.Single(errors).ErrorMessage;
            }

            Assert.Null(Refused(r => { }));
            Assert.Equal("单据表体第1行商品没有填写数量！", Refused(r => r.MQty = 0));
            Assert.Equal("单据表体第1行商品单价不允许为零！", Refused(r => r.NMPrice = 0));
            // a gift may go for nothing
            Assert.Null(Refused(r => { r.IsGift = true; r.NMPrice = r.NMTaxPrice = r.NMDiscountPrice = r.NTotal = r.NDiscountTotal = r.NTaxTotal = 0; }));
            Assert.Null(Refused(r => r.Discount = 0));
            Assert.Equal("单据表体第1行商品没有填写扣率，且系统要求大于等于0！", Refused(r => r.Discount = -0.1m));
            Assert.Null(Refused(r => r.Tax = 0));
            Assert.Equal("单据表体第1行商品税率不能小于0或者大于等于100！", Refused(r => r.Tax = 100));
            Assert.Equal("交货时间不能小于单据日期！", Refused(r => r.ReachDate = "2023-12-31"));
        }

        [Fact]
        public void AnExchangeWithoutIssuedGoodsIsReportedOnItsOutGrid()
        {
            var validator = new SaleGoodsExchangeBillDetailValidator(Database) { PTypeValidator = Answering<IBillPTypeValidator>(() => null) };

            var error = Assert.IsType<GridClassifyOrderedValidationResult>(Assert.Single(validator.Validate(new SaleGoodsExchangeBillInput
            {
                BillType = BillType.SALEGOODS_EXCHANGE_VCHTYPE,
                DetailsOut = new List<SaleGoodsExchangeBillDetailInput>(),
                DetailsIn = new List<SaleGoodsExchangeBillDetailInput>(),
            })));
            Assert.Equal((1, 1, "出库表体：请选择出库商品"), (error.InOrOut, error.Order, error.ErrorMessage));
        }

        [Fact]
        public void ACombinedSalesLowerRowWithoutItsBundleRowIsReportedNotThrown()
        {
            var validator = new CombinationSaleBillDetailValidator(Database)
            {
                PTypeValidator = Answering<IBillPTypeValidator>(() => null),
                StockValidator = Answering<IBillStockValidator>(() => null),
                CargoValidator = Answering<IBillCargoValidator>(() => null),
            };
            List<System.ComponentModel.DataAnnotations.ValidationResult> Check(int? bundlePid) => validator.Validate(new CombinationSaleBillInput
            {
                Details = new List<CombinationSaleBillDetailInput> { new CombinationSaleBillDetailInput
                {
                    UserCode = "P1", FullName = "P1", UID = 1, MUID = 1, MQty = 2, NMPrice = 10, NMTaxPrice = 10, NMDiscountPrice = 10,
                    Discount = 1, Tax = 0, NTotal = 20, NDiscountTotal = 20, NTaxTotal = 20,
                } },
                DetailsCombination = new List<CombinationSaleBillDetailCombineInput> { new CombinationSaleBillDetailCombineInput { PID = bundlePid, MQty = 2 } },
            });

            Assert.Null(Check(null));
            // the upper grid holds another product only
            Assert.Equal("单据下表体第1行商品[P1] 在上表体中没有对应商品！", Assert.Single(Check(5)).ErrorMessage);
        }

        // a database that takes every call and answers nothing, noting the commands it is given
        private class Nothing : IInterceptor
        {
            public readonly List<object> Commands = new List<object>();
            public void Intercept(IInvocation invocation)
            {
                if (invocation.Method.Name == "set_CommandText") Commands.Add(invocation.Arguments[0]);
                var type = invocation.Method.ReturnType;
                invocation.ReturnValue = type == typeof(string) ? "" : type.IsInterface ? new ProxyGenerator().CreateInterfaceProxyWithoutTarget(type, this)
                    : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }

        [Fact]
        public void ACombinedSaleReturnPostedWithoutSaveRightsWritesItsLines()
        {
            var database = new Nothing();
            var context = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IDbContext>(database);
            var back = Boot().Resolve<ICombinationSaleBackBillDomainService>(new { dbContextFacotry = Answering<IDbContextFactory>(() => context) });

            // with no rights cached, the post rewrites only the bill's lines; the rest of the post meets a database that answers nothing
            Record.Exception(() => back.Pass(new CombinationSaleBackBillEntity
            {
                BillNumberId = 9, BillType = BillType.COMBINATION_SALEBACKBILL_VCHTYPE, BillCode = "ZT-1",
                DetailsCombination = new List<CombinationSaleBackBillDetailCombinationEntity> { new CombinationSaleBackBillDetailCombinationEntity { PID = 5, Qty = 1 } },
                Details = new List<CombinationSaleBackBillDetailEntity> { new CombinationSaleBackBillDetailEntity { PID = 6, Qty = 1 } },
            }));
            Assert.Contains("Gp_InsertCombinationSaleBackBillDT", database.Commands);
            Assert.Contains("Gp_InsertCombinationSaleBackBillDetailDT", database.Commands);
        }
    }
}
