namespace TelriDor.Web.Core.NumericCalculator
{
    /// <summary>
    /// 单价方式 (IBillCalculatorEntity.PriceStyle): the price a line was keyed in by. The numbers are
    /// the ones AskResponseBillCalculatorManager compares: 0 the input price, 2 the tax-included price.
    /// </summary>
    public static class PriceStyle
    {
        public const int InputPrice = 0;

        public const int TaxPrice = 2;

        // numbers not shown by the project
        public const int DiscountPrice = 3250;
    }
}
