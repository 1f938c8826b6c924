/*
 * Holds one line of a sale goods exchange bill as plain settable properties with no logic of its
 * own. SaleGoodsExchangeBillEntity keeps two lists of this type, DetailsIn and DetailsOut, so the
 * same shape serves lines on both sides of the bill. Dates are strings rather than DateTime, so
 * any parsing or format checks happen in the code that fills or reads them. Most money fields come
 * in pairs with and without an N prefix, and the M- and Float- groups repeat quantity, rate, price
 * and message fields next to their own ids, MUID and FloatUID.
 */
namespace TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain
{
    public class SaleGoodsExchangeBillDetailEntity
    {
        public int PBUsercodeID { get; set; }

        public int __RowIndex { get; set; }
        public long BillNumberId { get; set; }
        /// <summary>
        /// Kept as a string with no format enforced here; an empty or malformed date passes through
        /// unchanged.
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// Free string; nothing in this class ties its value to whether the line sits in DetailsIn
        /// or DetailsOut.
        /// </summary>
        public string InOrOut { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        /// <summary>
        /// The only nullable price on the line, so null (no cost set) stays distinct from a cost of
        /// zero; the other decimals default to 0.
        /// </summary>
        public decimal? CostPrice { get; set; }
        public string Remarks { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// Paired with IsInputCostPrice, but the two are independent properties and nothing here
        /// keeps the flag and the value consistent.
        /// </summary>
        public decimal InputCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// Both batch dates are strings like BillDate, so comparing them as dates needs parsing
        /// first.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal GoodsCostPrice { get; set; }
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// Per-line completion figures; the bill header has its own IniCompleteTotal and
        /// CompleteTotal, and nothing here sums lines into them.
        /// </summary>
        public decimal IniCompleteQTY { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal CompleteQTY { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public int KID { get; set; }
        public string KFullName { get; set; }
        public int SID { get; set; }
        public int UID { get; set; }
        /// <summary>
        /// Qty, Price and Total are stored, not derived: setting Qty to 2 and Price to 5 leaves
        /// Total at whatever was assigned, not 10.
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
        /// <summary>
        /// A bool default of false applies when the caller never sets it, the same as for every
        /// other bool here.
        /// </summary>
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
        public string CargofullName { get; set; }
        /// <summary>
        /// Starts as an empty string, so reading it before assignment gives "" rather than null,
        /// unlike the other string properties.
        /// </summary>
        public string FullName { get; set; } = string.Empty;
        public int ItemID { get; set; }
        public decimal InvoiceQty { get; set; }
        public decimal InvoiceMoney { get; set; }
        public decimal NInvoiceMoney { get; set; }
        public bool IsGift { get; set; }
        public decimal ReferCostPrice { get; set; }
        public string PriceStyle { get; set; }
        /// <summary>
        /// The three OldBill fields are ints defaulting to 0 when the line has no source bill
        /// assigned.
        /// </summary>
        public int OldBillID { get; set; }
        public int OldBillNumberID { get; set; }
        public int OldBillType { get; set; }
        public int EID { get; set; }
        public string EUserCode { get; set; }
        public string EFullName { get; set; }
        public int ShowOrder { get; set; }
        public bool Draft { get; set; }
        public bool IsIni { get; set; }
        /// <summary>
        /// An int here, while SaleGoodsExchangeBillOutputDetailEntity holds RedWord as a string, so
        /// mapping between them needs a conversion.
        /// </summary>
        public int RedWord { get; set; }
        public string PriceSource { get; set; }
        public string Serial { get; set; }
        public bool IsService { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public int PriceDetailID { get; set; }
        public int PriceRuleID { get; set; }
        /// <summary>
        /// Defaults to an empty string like FullName, so it is non-null unless explicitly set to
        /// null.
        /// </summary>
        public string  CostPriceSource { get; set; } = string.Empty;
    }
}
