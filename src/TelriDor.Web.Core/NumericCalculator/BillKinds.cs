using TelriDor.Web.Models;

namespace TelriDor.Web.Core.NumericCalculator
{
    /// <summary>
    /// Which base calculation rule a bill follows, read from the partner flags of the bill settings
    /// (BillTypeExtensions.BillSettings): B1 the customer side, B2 the supplier side, K a stock bill.
    /// </summary>
    public partial class BillCalculatorManager
    {
        /// <summary>
        /// 进货类单据 (BuyBaseCalcuRule): the supplier flag alone
        /// </summary>
        internal static bool IsBuyBill(BillType billType)
        {
            var flags = PartnerFlags(billType);
            return flags.Contains("B2") && !flags.Contains("B1");
        }

        /// <summary>
        /// 销售类单据 (SaleBaseCalcuRule): the customer flag alone
        /// </summary>
        internal static bool IsSaleBill(BillType billType)
        {
            var flags = PartnerFlags(billType);
            return flags.Contains("B1") && !flags.Contains("B2");
        }

        /// <summary>
        /// 采购入库单等金额单据: stock bills that face no customer, whose Price is the goods' cost price
        /// </summary>
        internal static bool isGoodsCostPriceBill(BillType billType)
        {
            var flags = PartnerFlags(billType);
            return flags.Contains("K") && !flags.Contains("B1");
        }

        private static string PartnerFlags(BillType billType)
        {
            return billType.BillSettings(2, 4) ?? string.Empty;
        }
    }
}

namespace TelriDor.Web.Core.NumericCalculator.AskResponsePrice
{
    public partial class AskResponseBillCalculatorManager
    {
        private bool IsBuyBill(BillType billType) => BillCalculatorManager.IsBuyBill(billType);

        private bool IsSaleBill(BillType billType) => BillCalculatorManager.IsSaleBill(billType);

        private bool isGoodsCostPriceBill(BillType billType) => BillCalculatorManager.isGoodsCostPriceBill(billType);
    }
}
