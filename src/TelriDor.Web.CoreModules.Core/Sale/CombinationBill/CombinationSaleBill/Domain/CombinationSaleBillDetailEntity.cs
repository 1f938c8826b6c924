/*
 * Holds one ordinary product row of a combination sale bill, kept in the bill entity's Details
 * list, as auto-properties with no behaviour of their own. It repeats most fields of
 * CombinationSaleBillDetailCombineEntity but has no GoodsCostTotal. It adds Unit, the GoodsNumber,
 * ProduceDate and ValidDate strings, the serial fields, FromCombinePID, per-row Draft and IsIni
 * flags, and two extra remark strings. Apart from OrderBillNumberID and OrderBillID, which start
 * at -1, every property starts at its type default.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain
{
    public class CombinationSaleBillDetailEntity
    {
        public int __RowIndex { get; set; }
        /// <summary>
        /// BillNumberId is a long, while OrderBillNumberID and LendBillNumberID below are int, so
        /// moving a value from it into them needs an explicit cast.
        /// </summary>
        public long BillNumberId { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int RedWord { get; set; }
        public decimal CostPrice { get; set; }
        public string Remarks { get; set; }

        public int OrderBillType { get; set; }

        public int TeamNo { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// A freshly created row that never had OrderBillNumberID or OrderBillID set holds -1 in
        /// both, not 0.
        /// </summary>
        public int OrderBillNumberID { get; set; } = -1;

        public int OrderBillID { get; set; } = -1;

        public decimal InputCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public decimal BackQty { get; set; }

        public decimal BackFloatQty { get; set; }

        public string GoodsNumber { get; set; }

        /// <summary>
        /// ProduceDate and ValidDate are strings, not DateTime, so no format is checked on
        /// assignment. Comparing them as strings orders dates correctly only if every value uses
        /// the same fixed-width format.
        /// </summary>
        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public decimal IniCompleteQTY { get; set; }

        public decimal IniCompleteTotal { get; set; }

        public decimal IniNCompleteTotal { get; set; }

        public decimal CompleteQTY { get; set; }

        public decimal CompleteTotal { get; set; }

        public decimal NCompleteTotal { get; set; }
        public int KID { get; set; }

        public string KFullName { get; set; }

        public int SID { get; set; }

        public decimal ShareFee { get; set; }

        /// <summary>
        /// UID and the Unit name below are stored independently, so setting UID does not fill Unit,
        /// or the reverse.
        /// </summary>
        public int UID { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Quantities, prices, totals, discounts and taxes on this row are plain values. No
        /// property recomputes Total, DiscountTotal or TaxTotal when Qty or a price changes, so
        /// callers keep them consistent.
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

        public int MUID { get; set; }

        public string MUnit { get; set; }

        public bool IsBaseUnitID { get; set; }

        public decimal MQty { get; set; }

        /// <summary>
        /// MUnitRate, like FloatUnitRate below, is never applied here; MQty and FloatQty hold
        /// whatever was assigned, even if that disagrees with Qty.
        /// </summary>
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
        public string PromotionIDs { get; set; }
        public bool IfPromotion { get; set; }
        /// <summary>
        /// IfSerial is an int, HasSerial is a string and Serial holds the serial text as one
        /// string. The class does not keep the three in step.
        /// </summary>
        public int IfSerial { get; set; }
        public decimal ReferCostPrice { get; set; }
        public string PriceStyle { get; set; }
        public string PriceSource { get; set; }
        public int LendBillNumberID { get; set; }
        public int LendBillID { get; set; }
        public string Serial { get; set; }
        public string HasSerial { get; set; }
        public string FromCombineIndex { get; set; }
        /// <summary>
        /// FromCombinePID is an int next to the string FromCombineIndex. Neither is checked against
        /// the bill's DetailsCombination rows here.
        /// </summary>
        public int FromCombinePID { get; set; }
        /// <summary>
        /// Draft and IsIni also exist on the bill entity. This row keeps its own copies, and
        /// nothing here syncs them with the bill's values.
        /// </summary>
        public bool Draft { get; set; }
        public bool IsIni{ get; set; }
        public bool IsService { get; set; }
        /// <summary>
        /// Remarks1 and Remarks2 are separate from Remarks above and, like it, start null.
        /// </summary>
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public int PriceDetailID { get; set; }
        public int PriceRuleID { get; set; }
        public string MunitCode { get; set; }
        public string PtypeCode { get; set; }
    }
}
