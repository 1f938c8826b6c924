/*
 * Checks how the bill line calculators recompute a grid row after one field is edited: a quantity
 * change under different leading-price rules, edits of a discounted price, a tax amount edited on
 * a line with no quantity, and a cleared discounted total. Each test builds a GridRowDataEntity,
 * passes it to a calculator made from a DefaultBillCalculatorConfig, calls one change handler, and
 * reads the recomputed fields back from the same row. The static constructor must run before any
 * calculator is used, because it registers the session and a cache that answers every read with
 * nothing.
 */
using Castle.DynamicProxy;
using Castle.MicroKernel.Registration;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Core.NumericCalculator.AskResponsePrice;
using TelriDor.Web.Models;
using Xunit;

namespace Enterprise.Tests.TelriDor
{
    public class BillCalculatorTests
    {
        /// <summary>
        /// Runs once, before the first test of the class. Both registrations are guarded, so a
        /// container that another test class has already filled keeps its own components.
        /// </summary>
        static BillCalculatorTests()
        {
            // the digit settings are read per session; outside a request there is none, and 8 places apply
            var ioc = IocManager.Instance;
            if (!ioc.IsRegistered<ITelriDorSession>())
            {
                ioc.Register<ITelriDorSession, TelriDorSession>();
            }
            if (!ioc.IsRegistered<ICacheDefineManager>())
            {
                // A Castle proxy with no target: every call on ICacheDefineManager goes to
                // NothingCached instead of to a real cache.
                ioc.IocContainer.Register(Component.For<ICacheDefineManager>().Instance(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<ICacheDefineManager>(new NothingCached())));
            }
        }

        // every cache read answers nothing, so each setting reads as unset
        private class NothingCached : IInterceptor
        {
            /// <summary>
            /// ReturnValue is never set, so a reference-typed result comes back null.
            /// </summary>
            public void Intercept(IInvocation invocation) { }
        }

        /// <summary>
        /// A line of 2 units taxed at 13% with a discount of 1, meaning no discount. It has a list
        /// price of 90 and a tax-included price of 113, so whichever price a rule keeps fixes the
        /// totals checked below.
        /// </summary>
        private static GridRowDataEntity Line(BillType billType)
        {
            return new GridRowDataEntity { BillType = billType, Qty = 2, MQty = 2, Tax = 13, Discount = 1, NMPrice = 90, NMTaxPrice = 113 };
        }

        [Fact]
        public void QuantityChangeKeepsThePriceTheBillKindsRuleLeadsWith()
        {
            // rule 2 keeps the tax-included price (2 x 113), rule 0 the list price (2 x 90, plus 13% tax)
            var saleByTax = new BillCalculatorManager(new DefaultBillCalculatorConfig(0, 1, false, 2, 0, 1));
            var sale = Line(BillType.SALE_VCHTYPE);
            saleByTax.AllqtyChange(sale);
            Assert.Equal(226m, sale.NTaxTotal);
            var buy = Line(BillType.BUY_VCHTYPE);
            saleByTax.AllqtyChange(buy);
            Assert.Equal(203.4m, buy.NTaxTotal);

            // A fresh line is needed, because AllqtyChange wrote its results into the previous
            // one.
            buy = Line(BillType.BUY_VCHTYPE);
            // With the fourth and fifth arguments swapped, the purchase bill now uses rule 2 and
            // keeps 113 a unit.
            new BillCalculatorManager(new DefaultBillCalculatorConfig(0, 1, false, 0, 2, 1)).AllqtyChange(buy);
            Assert.Equal(226m, buy.NTaxTotal);
        }

        [Fact]
        public void AnEditedDiscountedPriceCarriesIntoTheTotalAndTheOrderUnitPrice()
        {
            var calc = new BillCalculatorManager(new DefaultBillCalculatorConfig(0, 1, false, 0, 0, 1));
            // 90 instead of 100 on a line of 2: the discounted total is 180, the discount 0.9
            var line = new GridRowDataEntity { BillType = BillType.SALE_VCHTYPE, Qty = 2, MQty = 2, Discount = 1, NPrice = 100, NTotal = 200, NDiscountPrice = 90 };
            // The discount comes out as 90 / 100 = 0.9 and the discounted total as 2 x 90 = 180,
            // both from the edited price and the undiscounted NPrice.
            calc.NDiscountPriceChange(line);
            Assert.Equal((180m, 0.9m), (line.NDiscountTotal, line.Discount));

            // 40 a unit on 2 units that make one order unit: the total is 80, the order unit's price 80
            line = new GridRowDataEntity { BillType = BillType.SALE_VCHTYPE, Qty = 2, MQty = 1, MUnitRate = 2, Discount = 1, DiscountPrice = 40, NMDiscountPrice = 100 };
            // The preset NMDiscountPrice of 100 does not carry over: the order unit's price is
            // rebuilt from the edited unit price.
            calc.DiscountPriceChange(line);
            Assert.Equal((80m, 80m), (line.DiscountTotal, line.MDiscountPrice));
        }

        [Fact]
        public void ATaxAmountEditedOnALineOfNoQuantityRebuildsTheTaxTotal()
        {
            // With no quantity there is no price to work from, so the edited tax amount is added
            // to the discounted total: 100 + 13 = 113.
            var line = new GridRowDataEntity { BillType = BillType.SALE_VCHTYPE, Qty = 0, MQty = 0, Tax = 13, Discount = 1, NTotal = 100, NDiscountTotal = 100, NTaxMoney = 13, OldNTaxMoney = 13 };
            new BillCalculatorManager(new DefaultBillCalculatorConfig(0, 1, false, 0, 0, 1)).NTaxMoneyChange(line);
            Assert.Equal(113m, line.NTaxTotal);
        }

        [Fact]
        public void ClearingTheDiscountedTotalClearsThePricesAndTotalsAndKeepsTheDiscount()
        {
            // Total and NTotal are filled but DiscountTotal is left unset, which is the cleared
            // state that DiscountTotalChange reacts to.
            var line = new GridRowDataEntity { BillType = BillType.SALE_VCHTYPE, Qty = 2, MQty = 2, Discount = 1, Price = 50, DiscountPrice = 50, NPrice = 50, Total = 100, NTotal = 100 };
            // The ask-response calculator and the plain one below must agree: the discount stays
            // at 1 while the price and the total are emptied.
            new AskResponseBillCalculatorManager(new DefaultBillCalculatorConfig(0, 1, false, 0, 0, 1)).DiscountTotalChange(line);
            Assert.Equal((1m, null, null), (line.Discount, line.Price, line.NTotal));

            line = new GridRowDataEntity { BillType = BillType.SALE_VCHTYPE, Qty = 2, MQty = 2, Discount = 1, Price = 50, DiscountPrice = 50, NPrice = 50, Total = 100, NTotal = 100 };
            new BillCalculatorManager(new DefaultBillCalculatorConfig(0, 1, false, 0, 0, 1)).DiscountTotalChange(line);
            Assert.Equal((1m, null, null), (line.Discount, line.Price, line.NTotal));
        }
    }
}
