using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Models;
using Xunit;

namespace Enterprise.Tests.TelriDor
{
    public class BillCalculatorTests
    {
        private static GridRowDataEntity Line(BillType billType)
        {
            return new GridRowDataEntity { BillType = billType, Qty = 2, MQty = 2, Tax = 13, Discount = 1, NMPrice = 90, NMTaxPrice = 113 };
        }

        [Fact]
        public void QuantityChangeKeepsThePriceTheBillKindsRuleLeadsWith()
        {
            // sale bills keep the tax-included price (rule 2), buy bills the list price (rule 0)
            var calculator = new BillCalculatorManager(new DefaultBillCalculatorConfig(0, 1, false, 2, 0, 1));

            var sale = Line(BillType.SALE_VCHTYPE);
            calculator.AllqtyChange(sale);
            Assert.Equal(226m, sale.NTaxTotal);

            var buy = Line(BillType.BUY_VCHTYPE);
            calculator.AllqtyChange(buy);
            Assert.Equal(180m, buy.NTotal);
        }
    }
}
