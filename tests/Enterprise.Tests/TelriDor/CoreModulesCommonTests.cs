using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Castle.DynamicProxy;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Domain.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using Galbenia.Web;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorCoreModules
{
    /// <summary>
    /// As the program's StartupModule, which names the core modules' module
    /// </summary>
    [DependsOn(typeof(AppCoreModule))]
    public class CoreCommonStartModule : AppModule { }

    /// <summary>
    /// What the bill kinds of the core modules share (044 Application/Common and Core/Common): the
    /// calculator and the serial reader the bill services resolve, and the common domain checks and
    /// helpers every bill's save runs through (amounts, tax and discount, cost price, partner and
    /// currency, order quantities, serials, virtual stock).
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class CoreModulesCommonTests
    {
        private class Answer : IInterceptor
        {
            private readonly Func<object> answer;
            public Answer(Func<object> answer) { this.answer = answer; }
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = answer();
        }

        // nothing listens on 127.0.0.1:1; a job ends at the SQL Server connection error
        private static IDbContext Context() => new DbContext("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false");

        private static readonly IDbContextFactory Database = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IDbContextFactory>(new Answer(() => Context()));

        private static IocManager Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<CoreCommonStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IPublicAppCaculator>()) app.Initialize();
            return ioc;
        }

        private static string Refusal(Action check) => Assert.Throws<BillHandleResultException>(check).HandleResult.Message;

        [Fact]
        public void TheCoreModuleRegistersTheSharedServicesAndABillsSerialsAndCurrencyReachTheDatabase()
        {
            var ioc = Boot();
            Assert.IsType<PublicAppCaculator>(ioc.Resolve<IPublicAppCaculator>());

            var serials = ioc.Resolve<SerialAsBillAppService>(new { factory = Database });
            Assert.Empty(serials.GetBillSerial(new BillSerialInput { TBName = " ", Billnumberid = 9 }));
            Assert.Throws<SqlException>(() => serials.GetBillSerial(new BillSerialInput { TBName = "Bill_SaleBill_Serial", Billnumberid = 9 }));

            // a foreign currency's rate direction is read from the currency table
            var calculator = ioc.Resolve<IPublicAppCaculator>(new { dbContextFacotry = Database });
            Assert.Throws<SqlException>(() => calculator.Currency(2, 100m, 7m));
        }

        [Fact]
        public void ALinesAmountsMustAgreeWithItsQuantityPricesDiscountAndTax()
        {
            Boot();
            var validator = new CommonDomainValidator(Context());
            // 2 x 100, 90% discount, 13% tax
            ValidatorBuyAndSaleAmountEntity Line() => new ValidatorBuyAndSaleAmountEntity
            {
                __RowIndex = 2, Qty = 2, MQty = 2, Discount = 0.9m, Tax = 13,
                NPrice = 100, NMPrice = 100, NTotal = 200, NDiscountPrice = 90, NMDiscountPrice = 90, NDiscountTotal = 180,
                NTaxPrice = 101.7m, NMTaxPrice = 101.7m, NTaxTotal = 203.4m, NTaxMoney = 23.4m,
                Price = 100, MPrice = 100, Total = 200, DiscountPrice = 90, MDiscountPrice = 90, DiscountTotal = 180,
                TaxPrice = 101.7m, MTaxPrice = 101.7m, TaxTotal = 203.4m, TaxMoney = 23.4m,
            };
            validator.CheckBuyAndSaleAmountValidator(Line(), true);

            // quantity x price may differ from an amount by the money tolerance (5% while unset)
            var line = Line();
            line.NTaxTotal = 220m;
            Assert.Equal("单据第3行的商品，原币采购单位（数量×含税单价）与价税合计相差大于5％，请确认后重试！", Refusal(() => validator.CheckBuyAndSaleAmountValidator(line, false)));
            // but the tax total is the discounted amount plus the tax money, to the tax tolerance (0 while unset)
            line.NTaxTotal = 205m;
            Assert.Equal("单据第3行的商品，原币（含税金额-折后金额）与价税合计相差大于0，请确认后重试！", Refusal(() => validator.CheckBuyAndSaleAmountValidator(line, true)));
            // and the tax money keeps within 0.5 of the discounted amount x the tax rate
            line.NTaxTotal = 204m;
            line.NTaxMoney = 24m;
            Assert.Equal("单据第3行的商品，原币更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！", Refusal(() => validator.CheckBuyAndSaleAmountValidator(line, true)));
        }

        [Fact]
        public void PriceBelowCostPartnerAndHomeCurrencyTotalsAreRefused()
        {
            Boot();
            var validator = new CommonDomainValidator(Context());
            // a given cost price is compared as it is; a gift or a price at cost passes
            validator.ValidLowerCostPrice(true, 0, 5, 1, 1, "甲", 0, 80);
            validator.ValidLowerCostPrice(false, 0, 80, 1, 1, "甲", 0, 80);
            Assert.StartsWith("商品:甲，售价", Refusal(() => validator.ValidLowerCostPrice(false, 0, 79.99m, 1, 1, "甲", 0, 80)));
            // without a given cost, the stock's average cost is read
            Assert.Throws<SqlException>(() => validator.ValidLowerCostPrice(false, 50, 79.99m, 1, 1, "甲", 0));

            // without third-party pay the settlement unit is the partner itself
            validator.CheckBID(7, 7);
            Assert.Equal("往来单位与结算单位不一致！", Refusal(() => validator.CheckBID(7, 8)));
            // in the home currency (rate 1) the original and home totals are the same numbers
            validator.CheckRate(7m, 100m, 14.29m, 100m, 14.29m);
            Assert.Equal("单据币种为人民币，但实收原币合计与本币合计不等，不能保存！", Refusal(() => validator.CheckRate(1m, 100m, 100m, 100m, 99.99m)));
        }

        [Fact]
        public void OrderQuantitiesSerialsAndVirtualStockRowsFollowTheBillsLines()
        {
            Boot();
            var validator = new CommonDomainValidator(Context());
            // a line called up from an order takes exactly its outstanding quantity while the control setting is unset
            Assert.True(validator.ControlQtyCondition(BillType.SALE_VCHTYPE, 5, 5, out _));
            Assert.False(validator.ControlQtyCondition(BillType.BUY_VCHTYPE, 4, 5, out var relation));
            Assert.Equal("不等于", relation);
            Assert.Throws<SqlException>(() => validator.GetUncompletedQty(BillType.COMBINATION_SALEBILL_VCHTYPE, 3));

            // a saved bill's date is read from its own index table, named as a plain table name only
            Assert.Throws<ArgumentException>(() => validator.CheckOldBillDate("Bill_SaleIndex;drop table x", 9, "2024-01-01"));
            Assert.Throws<SqlException>(() => validator.CheckOldBillDate("dbo.Bill_SaleIndex", 9, "2024-01-01"));

            // a line's serials are one row each, with their remarks by position
            var serials = new List<SerialInOutEntity>();
            new BaseDomainService(Context()).AppendSerialToTable(serials, "SN1яяSN2я", "r1", "", 9, 3, 1);
            Assert.Equal(new[] { ("SN1", "r1", 1), ("SN2", "", 2) }, serials.ConvertAll(s => (s.Serial, s.Remarks1, s.ShowOrder)));
            Assert.All(serials, s => Assert.Equal((9L, 3, 1), (s.BillNumberId, s.BillDetailID, s.InOrOut)));

            // a virtual stock row flags a line in another unit than the base one, and a line without an order as -1
            var stock = new List<VirtualStockEntity>();
            validator.AppendVirtualToTable(stock, 1, 7, null, "", 0, null, 0, 3, 1, 2, 10, 0);
            validator.AppendVirtualToTable(stock, 1, 7, "2024-01-01", "", 0, "B1", 0, 3, 1, 1, 10, 12);
            Assert.Equal(new[] { (1, -1, ""), (0, 12, "2024-01-01") }, stock.ConvertAll(s => (s.Unit, s.OrderId, s.ProduceDate)));
        }
    }
}
