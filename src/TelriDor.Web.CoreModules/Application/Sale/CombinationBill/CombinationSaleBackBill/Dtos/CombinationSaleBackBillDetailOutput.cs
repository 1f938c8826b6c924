/*
 * Describes one detail row of a combination sale-back bill as handed back to callers. It is a flat
 * bag of settable properties and has no behaviour of its own. Values reach it by mapping from
 * CombinationSaleBackBillDetailEntity. Prices and totals come in paired plain and N-prefixed
 * forms, and quantities and prices also have M-prefixed and Float-prefixed unit variants beside
 * the plain ones. Only OrderBillID starts from something other than its type's default.
 */
namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBackBill.Dtos
{
    using Galbenia.AutoMappers;
    using Galbenia.Web.Ajax;
    using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain;
    /// <summary>
    /// Declares this class as a mapping target from the detail entity, so entity values arrive by
    /// mapping rather than by hand. When renaming a property here, check that the mapping still
    /// pairs it with the entity member it should receive.
    /// </summary>
    [CreateMapFrom(typeof(CombinationSaleBackBillDetailEntity)), EntityClass(LowerCaseKey=true)]
    public class CombinationSaleBackBillDetailOutput
    {
        public int __RowIndex { get; set; }

        public long BillNumberID { get; set; }

        public int PID { get; set; }

        public int CostingMethod { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string Remarks { get; set; }

        public int TeamNo { get; set; }

        public int ID { get; set; }

        public int OldBillID { get; set; }

        public long OldBillNumberID { get; set; }

        public int OldBillType { get; set; }

        /// <summary>
        /// Starts at -1 instead of 0, so a row that no mapping or caller assigns reports -1 here.
        /// Code reading this field should not treat 0 as the unset value.
        /// </summary>
        public int OrderBillID { get; set; } = -1;

        public string RedWord { get; set; }

        public decimal CostPrice { get; set; }

        public decimal InputCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        /// <summary>
        /// ProduceDate and ValidDate are strings, not DateTime, so nothing here checks or fixes
        /// their format; whoever fills and reads them must agree on it.
        /// </summary>
        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// The Ini-prefixed quantity and totals sit beside CompleteQTY, CompleteTotal and
        /// NCompleteTotal as separate fields; none is computed from another in this class.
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

        public long FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int FromBillType { get; set; }

        public int UID { get; set; }

        public string Unit { get; set; }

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

        /// <summary>
        /// Non-nullable here, so an unassigned row reads 0. The header validator sums the nullable
        /// NTaxTotal of the input details, counting missing values as 0, to get the bill total that
        /// caps the settled amounts.
        /// </summary>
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

        public decimal InvoiceMoney { get; set; }

        public decimal NInvoiceMoney { get; set; }

        public bool IsGift { get; set; }

        public decimal ReferCostPrice { get; set; }

        public int PriceStyle { get; set; }

        /// <summary>
        /// A single string rather than a collection, so any list format packed into it is not
        /// parsed or enforced by this type.
        /// </summary>
        public string PromotionIDs { get; set; }

        public bool IfPromotion { get; set; }

        public int FromCombinePID { get; set; }

        public string FromCombineIndex { get; set; }

        public int ShowOrder { get; set; }

        public bool Draft { get; set; }

        /// <summary>
        /// The header validator caps NCompleteTotal and NChargeOffTotal only when the header's
        /// IsIni flag is set; this row-level flag is separate and is not read there.
        /// </summary>
        public bool IsIni { get; set; }

        public string PriceSource { get; set; }

        public string Serial { get; set; }

        public bool IsService { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }
    }
}
