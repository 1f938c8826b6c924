/*
 * Holds one bill row as plain settable properties: product and unit references, quantities and
 * prices in the main, M-prefixed and Float-prefixed unit groups, links to other bills, completion
 * and invoicing progress, batch data and remarks. No member computes anything, so Total, TaxTotal
 * and the other derived figures agree with Qty and Price only as far as the code that fills them
 * makes them.
 */
namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    public class BuyBillEntityDetail
    {
        public int __RowIndex { get; set; }
        /// <summary>
        /// Same name and type as the header's key; nothing here enforces that a row's value matches
        /// its parent bill.
        /// </summary>
        public long BillNumberId { get; set; }
        public int ID { get; set; }
        public int PID { get; set; }
        public int KID { get; set; }
        public int SID { get; set; }
        public int FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }
        public decimal ShareFee { get; set; }
        public int UID { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// N-prefixed members pair with the unprefixed ones as on the header; no conversion between
        /// them happens in this class.
        /// </summary>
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
        public bool IsBaseUnitID { get; set; }
        public decimal MQty { get; set; }
        /// <summary>
        /// MUnitRate and FloatUnitRate are plain stored values; nothing here derives MQty or
        /// FloatQty from Qty and a rate, so callers must set every member of each group.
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
        public int ItemID { get; set; }
        /// <summary>
        /// These two start at -1 rather than the int default 0, so a row with no assigned order
        /// link reads -1 while the From, Ask and Lend links read 0. A check for a missing link must
        /// compare against the right value for each pair, for example OrderBillID == -1 but
        /// FromBillID == 0.
        /// </summary>
        public int OrderBillNumberID { get; set; } = -1;
        public int OrderBillID { get; set; } = -1;
        public int OrderBillType { get; set; }
        public decimal InvoiceQty { get; set; }
        public decimal InvoiceMoney { get; set; }
        public decimal NInvoiceMoney { get; set; }
        public bool IsGift { get; set; }
        public int ShowOrder { get; set; }
        public decimal InFlowQty { get; set; }
        public decimal InFactQty { get; set; }
        /// <summary>
        /// Draft, IsIni and RedWord repeat header flags on each row; nothing here keeps them equal
        /// to the header's values.
        /// </summary>
        public bool Draft { get; set; }
        public bool IsIni { get; set; }
        public int RedWord { get; set; }
        public string PriceSource { get; set; }
        public int AskBillNumberID { get; set; }
        public int AskBillID { get; set; }
        public int LendBillNumberID { get; set; }
        public int LendBillID { get; set; }
        public decimal InputCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public decimal BackQty { get; set; }
        public decimal BackFloatQty { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// ProduceDate and ValidDate are text, not DateTime, so ordering or expiry checks need
        /// explicit parsing.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal IniCompleteQTY { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal CompleteQTY { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal GoodsCostPrice { get; set; }
        public bool IsInputCostPrice { get; set; }
        public string Serial { get; set; }
        public bool IsService { get; set; }
        public string Remarks { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int TeamNo { get; set; }
        public int CostingMethod { get; set; }
    }
}
