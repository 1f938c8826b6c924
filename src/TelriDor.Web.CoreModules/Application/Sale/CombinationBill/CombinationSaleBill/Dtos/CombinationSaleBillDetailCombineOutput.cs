/*
 * Carries one row of the combination grid of a combination sale bill back to the caller as a flat
 * set of settable properties with no logic of its own. The CreateMapFrom attribute names
 * CombinationSaleBillDetailCombineEntity as the type it is mapped from. Every numeric and flag
 * property is non-nullable, so an amount that was never set reads as zero rather than null. Only
 * the string properties can hold null.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill.Dtos
{
    /// <summary>
    /// The lower-case key setting sits beside property names that, lowercased, match the field keys
    /// the bill validator reports, such as "usercode" and "mqty".
    /// </summary>
    [CreateMapFrom(typeof(CombinationSaleBillDetailCombineEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class CombinationSaleBillDetailCombineOutput
    {
        /// <summary>
        /// The validator turns the same-named input field into a one-based row number by adding
        /// one. An index of 0 is therefore shown to users as row 1.
        /// </summary>
        public int __RowIndex { get; set; }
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
        public decimal InputCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public decimal BackQty { get; set; }
        public decimal BackFloatQty { get; set; }
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// GoodsCostTotal exists only on this combination-row shape. The detail output carries
        /// GoodsCostPrice but no matching total.
        /// </summary>
        public decimal GoodsCostTotal { get; set; }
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
        /// This property is spelled lower-case unit, unlike Unit on the detail output. Code or keys
        /// that depend on exact casing must handle the two types separately.
        /// </summary>
        public string unit { get; set; }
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
        public decimal ReferCostPrice { get; set; }
        public string PriceStyle { get; set; }
        public string PriceSource { get; set; }
        public long LendBillNumberID { get; set; }
        public int LendBillID { get; set; }
        /// <summary>
        /// The order bill links start at -1, while LendBillNumberID and LendBillID keep the default
        /// 0. The two kinds of link therefore cannot be tested for absence against the same value.
        /// </summary>
        public long OrderBillNumberID { get; set; } = -1;
        public int OrderBillID { get; set; } = -1;
        /// <summary>
        /// FromCombineIndex is a string, not a number, on both output shapes.
        /// </summary>
        public string FromCombineIndex { get; set; }
        public bool IsService { get; set; }
        public string MunitCode { get; set; }
        public string PtypeCode { get; set; }
    }
}
