using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Castle.DynamicProxy;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Application.Sale.PriceResponseBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Sale.SaleOrder.Dtos;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.Save;
using TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeGrossProfitList;
using TelriDor.Web.Manufacture.SelfMade.SelfMadeProfit;
using TelriDor.Web.Models;
using Xunit;
using Enterprise.Tests.TelriDorBasicConfig;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorManufactureProfit
{
    /// <summary>
    /// The self-made profit estimate (048's page and profit list, 049's app service): its save and the list's
    /// generation up to the SQL they send, and the rules its loads and generation rest on.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class ManufactureProfitEstimateTests
    {
        /// <summary>the exceptions a manager logs while it turns them into the page's answer</summary>
        private class Logged : ILogger
        {
            public readonly List<Exception> Errors = new List<Exception>();
            public bool IsEnabeld(LogLevel level) => true;
            public string Log(LogLevel level, LogData logData) => "1";
            public string Log(LogLevel level, string msg, Exception e) { if (e != null) Errors.Add(e); return "1"; }
        }

        /// <summary>the page as the program creates it, with the manager it saves through</summary>
        private class ProfitPage : SelfMadeProfitBill
        {
            public SelfMadeBillManager Manager => (SelfMadeBillManager)billManager;
        }

        [Fact]
        public void TheProfitEstimatesSaveReachesItsServiceAndTheDatabase()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var page = new ProfitPage();
            var log = new Logged();
            page.Manager.Logger = log;
            var bill = new SelfMadeProfitBillIndex_SaveDto
            {
                BillNumberID = -1, BillType = BillType.SELFMADEPROFIT, BillCode = "YG-001", BillDate = "2026-12-14", SID = 1, EID = 1, DID = 1, Maker = 1,
                Products = new List<SelfMadeProfitBillProduct_SaveDto> { new SelfMadeProfitBillProduct_SaveDto { PID = 11, UID = 1, Qty = 10m, FullName = "主板" } },
                Details = new List<SelfMadeProfitBillDetail_SaveDto>(), ProcedureFlows = new List<SelfMadeProfitBillProcedureFlow_SaveDto>(), Fees = new List<SelfMadeProfitBillFee_SaveDto>()
            };

            // the page saves through the self-made manager, whose checks of the bill's references read the database
            page.Save(bill);
            Assert.Contains(log.Errors, e => e is DbException);
            // past them, the manager saves through the provider named after the page's bill type: the estimate's service
            using var provider = IocManager.Instance.ResolveAsDisposable<ISaveBillAppProvider<SelfMadeProfitBillIndex_SaveDto>>(BillType.SELFMADEPROFIT.ToString());
            Assert.IsType<SelfMadeProfitAppService>(provider.Object);
            Assert.ThrowsAny<DbException>(() => provider.Object.Save(bill));
        }

        private class Answer : IInterceptor
        {
            private readonly Func<object> answer;
            public Answer(Func<object> answer) { this.answer = answer; }
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = answer();
        }

        [Fact]
        public void EachProductRowOfAnEstimateMustBeAProductTheDatabaseKnows()
        {
            var proxies = new ProxyGenerator();
            T Answering<T>(Func<object> answer) where T : class => proxies.CreateInterfaceProxyWithoutTarget<T>(new Answer(answer));
            // nothing listens on 127.0.0.1:1: the checks below are answered without it
            var contexts = Answering<IDbContextFactory>(() => new DbContext("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false"));
            var validator = new SelfMadeProfitDtoValidator(null, contexts)
            {
                stypeValidator = Answering<IBillStypeValidator>(() => null), EtypeValidator = Answering<IBillETypeValidator>(() => null),
                DtypeValidator = Answering<IBillDTypeValidator>(() => null),
                // of the bill's products, the database knows only 11
                ptypeValidator = Answering<IBillPTypeValidator>(() => new List<PtypeValidationEntity> { new PtypeValidationEntity { Pid = 11, FullName = "主板" } }),
            };
            var bill = new SelfMadeProfitBillIndex_SaveDto
            {
                SID = 1, EID = 1,
                Products = new List<SelfMadeProfitBillProduct_SaveDto>
                {
                    new SelfMadeProfitBillProduct_SaveDto { __RowIndex = 0, PID = 11, Qty = 10m, MQty = 10m, FullName = "主板" },
                    new SelfMadeProfitBillProduct_SaveDto { __RowIndex = 1, PID = 12, Qty = 5m, MQty = 5m, FullName = "机箱" },
                },
                Details = new List<SelfMadeProfitBillDetail_SaveDto>()
            };

            var unknown = (GridIDBinderValidationResult)validator.Validate(bill).First();
            Assert.Equal(("单据第2行产成品不是一个有效的产成品！", 2), (unknown.ErrorMessage, unknown.Order));
        }

        [Fact]
        public void AProductsCostsAndProfitComeFromItsOwnMaterialAndProcedureRows()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var service = IocManager.Instance.Resolve<ISelfMadeProfitAppService>();
            SelfMadeProfitBillProduct_LoadBillDto Product(int row, decimal qty, decimal discountTotal) =>
                new SelfMadeProfitBillProduct_LoadBillDto { RelativeProductRowID = row, Qty = qty, DiscountTotal = discountTotal };
            var bill = new SelfMadeProfitBillIndex_LoadBillDto
            {
                Products = new List<SelfMadeProfitBillProduct_LoadBillDto> { Product(0, 10m, 1000m), Product(1, 0m, 0m) },
                Details = new List<SelfMadeProfitBillDetail_LoadBillDto>
                {
                    new SelfMadeProfitBillDetail_LoadBillDto { RelativeProductRowID = 0, CostTotal = 400m },
                    new SelfMadeProfitBillDetail_LoadBillDto { RelativeProductRowID = 0, CostTotal = 200m },
                    new SelfMadeProfitBillDetail_LoadBillDto { RelativeProductRowID = 1, CostTotal = 50m }
                },
                ProcedureFlows = new List<SelfMadeProfitBillProcedureFlow_LoadBillDto> { new SelfMadeProfitBillProcedureFlow_LoadBillDto { RelativeProductRowID = 0, CostTotal = 200m } }
            };

            service.CalcProductCostPrice(bill);

            var first = bill.Products[0];
            Assert.Equal((600m, 200m, 800m), (first.MaterialCostTotal, first.ProcedureCostTotal, first.CostTotal));
            Assert.Equal((60m, 20m, 80m), (first.MaterialCostPrice, first.ProcedureCostPrice, first.CostPrice));
            Assert.Equal((200m, 20m), (first.Profit, first.ProfitRate));
            // a product of no quantity keeps no unit costs, and one sold for nothing has no margin
            var second = bill.Products[1];
            Assert.Equal((50m, 0m), (second.CostTotal, second.ProcedureCostTotal));
            Assert.Null(second.CostPrice);
            Assert.Equal((-50m, 0m), (second.Profit, second.ProfitRate));
        }

        [Fact]
        public void TheProfitListsGenerationReachesTheDatabaseAndRefusesNoBills()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var page = new SelfMadeGrossProfitList();

            // no bill chosen: one failure with the list's message, before any service
            var none = page.GenerateAskResponsePriceBill(new GeneratePriceResponseBillInput { GenPriceResponseBillBillParams = new List<GenPriceResponseBillBillParams>() }).Single();
            Assert.Equal((GenBillOutputStatus.Fail, "没有可供生成的单据！请重试！"), (none.Result, none.data));
            Assert.Equal("没有可供生成的单据！请重试！", page.GenerateSaleOrderBill(null).Single().data);
            // the service itself answers an empty input without the database
            Assert.Equal("参数不能为空", IocManager.Instance.Resolve<ISelfMadeProfitAppService>().GenerateSaleOrderBill(new GenerateSaleOrderBillInput()).Single().data);

            // a chosen estimate: the service reads the sale orders' warehouse setting and the estimate from the database
            var one = new GenerateSaleOrderBillInput { GenSaleOrderBillBillParams = new List<GenSaleOrderBillBillParams> { new GenSaleOrderBillBillParams { BillnumberId = 9, Ids = new List<long> { 1 } } } };
            Assert.ThrowsAny<DbException>(() => page.GenerateSaleOrderBill(one));
        }
    }
}
