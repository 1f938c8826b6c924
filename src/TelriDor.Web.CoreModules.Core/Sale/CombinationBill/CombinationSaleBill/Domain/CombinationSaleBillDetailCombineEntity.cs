/*
 * Holds one row of the combination list of a combination sale bill as auto-properties with no
 * logic of their own. Every value is stored as assigned, and nothing here computes or checks
 * totals, taxes or unit conversions. The bill entity keeps these rows in DetailsCombination, next
 * to its Details list of CombinationSaleBillDetailEntity rows, and the two row types share most of
 * their fields. Only OrderBillNumberID and OrderBillID start with a non-default value. Every
 * string starts null, every bool false and every other number zero.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain
{
    /// <summary>
    /// Unlike CombinationSaleBillDetailEntity, it has GoodsCostTotal. It lacks that row's Unit,
    /// GoodsNumber, ProduceDate, ValidDate, serial, FromCombinePID, Draft, IsIni and
    /// Remarks1/Remarks2 properties.
    /// </summary>
    public class CombinationSaleBillDetailCombineEntity
    {
        /// <summary>
        /// Nothing in this class assigns __RowIndex, so a new row reports 0 until whoever builds
        /// the list sets it.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// BillNumberId is a long here and on the bill, while OrderBillNumberID and
        /// LendBillNumberID on this row are int, so copying a long into them needs an explicit
        /// narrowing cast.
        /// </summary>
        public long BillNumberId { get; set; }
        public int PID { get; set; }

        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }

        public decimal CostPrice { get; set; }

        public string Remarks { get; set; }

        public int OrderBillType { get; set; }

        public int TeamNo { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// Starts at -1 rather than the int default 0, as OrderBillID below does, so a row created
        /// without setting these carries -1 in both.
        /// </summary>
        public int OrderBillNumberID { get; set; } = -1;

        public int OrderBillID { get; set; } = -1;

        public decimal InputCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public decimal BackQty { get; set; }

        public decimal BackFloatQty { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public decimal GoodsCostTotal { get; set; }

        /// <summary>
        /// IsInputCostPrice and InputCostPrice are independent properties, so setting one leaves
        /// the other unchanged.
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        public decimal IniCompleteQTY { get; set; }

        public decimal IniCompleteTotal { get; set; }

        public decimal IniNCompleteTotal { get; set; }

        public decimal CompleteQTY { get; set; }

        public decimal CompleteTotal { get; set; }

        public decimal NCompleteTotal { get; set; }
        public int RedWord { get; set; }

        public int KID { get; set; }

        public string KFullName { get; set; }

        public int SID { get; set; }

        public decimal ShareFee { get; set; }

        public int UID { get; set; }
        /// <summary>
        /// Qty, Price, Total and the discount and tax figures below are stored as given. No
        /// property derives Total from Qty and Price or TaxTotal from TaxMoney, so a caller that
        /// changes one must update the related ones itself.
        /// </summary>
        public decimal Qty { get; set; }

        public decimal Price { get; set; }

        public decimal NPrice { get; set; }

        public decimal Total { get; set; }

        public decimal NTotal { get; set; }

        public decimal Discount { get; set; }

        public decimal DiscountPrice { get; set; }

        public decimal NDiscountPrice { get; set; }

        public decimal DiscountTotal { get; set; }

        public decimal NDiscountTotal { get; set; }

        public decimal Tax { get; set; }

        public decimal TaxPrice { get; set; }

        public decimal NTaxPrice { get; set; }

        public decimal TaxTotal { get; set; }

        public decimal NTaxTotal { get; set; }

        public decimal TaxMoney { get; set; }

        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// The M-prefixed unit values and the Float ones further down are separate properties.
        /// Nothing here derives MQty from Qty and MUnitRate, so the two can disagree if only one is
        /// updated.
        /// </summary>
        public int MUID { get; set; }

        public string MUnit { get; set; }

        public bool IsBaseUnitID { get; set; }

        public decimal MQty { get; set; }

        public decimal MUnitRate { get; set; }

        public string MUnitMsg { get; set; }

        public decimal MPrice { get; set; }

        public decimal NMPrice { get; set; }

        public decimal MDiscountPrice { get; set; }

        public decimal NMDiscountPrice { get; set; }

        public decimal MTaxPrice { get; set; }

        public decimal NMTaxPrice { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        public string FloatUnit { get; set; }

        public decimal FloatQty { get; set; }

        public int CargoID { get; set; }

        public string CargoFullName { get; set; }

        public int ItemID { get; set; }

        public string ItemName { get; set; }

        public int ItemTypeID { get; set; }
        public decimal InvoiceQty { get; set; }

        public decimal InvoiceFloatQty { get; set; }
        public decimal InvoiceMoney { get; set; }

        public decimal NInvoiceMoney { get; set; }

        public bool IsGift { get; set; }


        public int ShowOrder { get; set; }
        /// <summary>
        /// PromotionIDs is one string rather than a list, and nothing here splits or checks its
        /// content.
        /// </summary>
        public string PromotionIDs { get; set; }
        public bool IfPromotion { get; set; }
        public decimal ReferCostPrice { get; set; }
        public string PriceStyle { get; set; }
        public string PriceSource { get; set; }
        public int LendBillNumberID { get; set; }
        public int LendBillID { get; set; }
        /// <summary>
        /// FromCombineIndex is typed as a string, as on CombinationSaleBillDetailEntity, where it
        /// sits beside an int FromCombinePID that this row type does not have.
        /// </summary>
        public string FromCombineIndex { get; set; }
        public bool IsService { get; set; }
        public int PriceDetailID { get; set; }
        public int PriceRuleID { get; set; }
        public string MunitCode { get; set; }
        public string PtypeCode { get; set; }

    }
}
