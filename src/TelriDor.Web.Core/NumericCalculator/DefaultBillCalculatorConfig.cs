/*
 * Holds default bill-calculation settings: tax rate, discount, a rounding flag and separate sale
 * and buy calculation rule codes, all filled from constructor arguments. Currency is not set by
 * the constructor and stays null until assigned.
 */
using Galbenia.Dependency;
using TelriDor.Web.Models.Currency;

namespace TelriDor.Web.Core.NumericCalculator
{
    public class DefaultBillCalculatorConfig : IBillCalculatorConfig, ITransientDependency
    {
        public DefaultBillCalculatorConfig(decimal? defaultTax, decimal? defaultDiscount, bool rounding, int saleBaseCalcuRule, int buyBaseCalcuRule, int cid)
        {
            Tax = defaultTax ?? 0;
            // A missing discount becomes 1, while a missing tax (above) becomes 0.
            Discount = defaultDiscount ?? 1;
            Rounding = rounding;
            SaleBaseCalcuRule = saleBaseCalcuRule;
            BuyBaseCalcuRule = buyBaseCalcuRule;
        }

        public int BuyBaseCalcuRule { get; set; }
        public CurrencyBaseInfoEntity Currency { get; set; }
        public decimal? Discount { get; set; }
        public bool Rounding { get; set; }
        public int SaleBaseCalcuRule { get; set; }
        public decimal? Tax { get; set; }
    }
}
