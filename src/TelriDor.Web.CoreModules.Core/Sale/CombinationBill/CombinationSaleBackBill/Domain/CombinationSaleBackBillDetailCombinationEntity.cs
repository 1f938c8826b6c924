/*
 * Holds one line of a combination section as plain settable properties, with no logic, defaults or
 * validation, so every value is whatever the caller or a mapper assigns. The bill header type
 * keeps a list of these in DetailsCombination, beside a separate list of ordinary detail lines.
 * Money fields mostly come in pairs with and without an N prefix, and unit fields come in base, M
 * and Float sets. Nothing here keeps the members of a pair or set consistent with each other.
 */
using System;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain
{
    public class CombinationSaleBackBillDetailCombinationEntity
    {
        /// <summary>
        /// __RowIndex has no initializer, so an instance built without setting it reports 0.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// BillNumberId is a long, as on the header, but the detail line type spells it
        /// BillNumberID. Any case-sensitive name matching treats the two as different members.
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// BillDate is kept as text rather than DateTime, so its format is not checked at this
        /// level, and null or empty passes through.
        /// </summary>
        public string BillDate { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Remarks { get; set; }
        public int TeamNo { get; set; }
        public int ID { get; set; }
        public string RedWord { get; set; }
        public int OldBillID { get; set; }
        public int OldBillNumberID { get; set; }
        public int OldBillType { get; set; }
        public decimal CostPrice { get; set; }
        public decimal InputCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// IsInputCostPrice and InputCostPrice are independent properties, so setting one leaves
        /// the other unchanged.
        /// </summary>
        public Boolean IsInputCostPrice { get; set; }
        public decimal IniCompleteQTY { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal CompleteQTY { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public int KID { get; set; }
        public string KFullName { get; set; }
        public int SID { get; set; }
        public int FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }
        public int UID { get; set; }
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
        /// <summary>
        /// IsBaseUnitID is declared as Boolean, which is the same type as the bool used for IsGift
        /// and IsService below.
        /// </summary>
        public Boolean IsBaseUnitID { get; set; }
        /// <summary>
        /// MQty, MUnitRate and the M-prefixed prices are stored as given, and no member derives
        /// them from Qty, Price or each other.
        /// </summary>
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
        public decimal InvoiceMoney { get; set; }
        public decimal NInvoiceMoney { get; set; }
        public bool IsGift { get; set; }
        public decimal ReferCostPrice { get; set; }
        public int PriceStyle { get; set; }
        public string PriceSource { get; set; }
        public string PromotionIDs { get; set; }
        public bool IfPromotion { get; set; }
        /// <summary>
        /// FromCombineIndex and ShowOrder have the same names and types on the detail line type, so
        /// their values copy across without conversion. Unlike that type, this one has no
        /// FromCombinePID.
        /// </summary>
        public string FromCombineIndex { get; set; }
        public int ShowOrder { get; set; }
        public bool IsService { get; set; }
    }
}
