/*
 * Holds one ordinary line of the bill as settable properties with no logic, and the header type
 * keeps a list of these in Details. Compared with the combination line, it adds GoodsNumber,
 * ProduceDate, ValidDate, a Unit name, Serial, HasSerial, Draft, IsIni, FromCombinePID,
 * OrderBillID and two extra remark fields, and it has no BillDate. Only OrderBillID has an
 * initializer, so every other member starts at its type default, which is null for strings.
 */
using System;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain
{
    public class CombinationSaleBackBillDetailEntity
    {
        public int __RowIndex { get; set; }
        /// <summary>
        /// This is spelled BillNumberID here but BillNumberId on the header and the combination
        /// line. Code that matches names by exact case must handle both spellings.
        /// </summary>
        public long BillNumberID { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Remarks { get; set; }
        public int TeamNo { get; set; }
        public int ID { get; set; }
        public int OldBillID { get; set; }
        public int OldBillNumberID { get; set; }
        public int OldBillType { get; set; }
        public string RedWord { get; set; }
        public decimal CostPrice { get; set; }
        public decimal InputCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// ProduceDate and ValidDate are strings, so no date parsing or range check happens when
        /// they are set, and an empty or null value passes through as is.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal GoodsCostPrice { get; set; }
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
        /// <summary>
        /// Unit is the only plain unit name on this line. The M and Float groups below carry their
        /// own names, rates and quantities, and none is derived from another here.
        /// </summary>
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
        public Boolean IsGift { get; set; }
        public decimal ReferCostPrice { get; set; }
        public int PriceStyle { get; set; }
        public string PromotionIDs { get; set; }
        public bool IfPromotion { get; set; }
        /// <summary>
        /// FromCombinePID is an int and FromCombineIndex is a string. The combination line type
        /// shares only the index.
        /// </summary>
        public int FromCombinePID { get; set; }
        public string FromCombineIndex { get; set; }
        public int ShowOrder { get; set; }
        /// <summary>
        /// Draft and IsIni also exist on the header, but nothing here copies or synchronises them,
        /// so each line holds its own value.
        /// </summary>
        public bool Draft { get; set; }
        public bool IsIni { get; set; }
        public string PriceSource { get; set; }
        /// <summary>
        /// HasSerial is typed string, so any flag it carries is text, and it is null when unset.
        /// </summary>
        public string Serial { get; set; }
        public string HasSerial { get; set; }
        /// <summary>
        /// OrderBillID starts at -1 rather than 0 on a line created without setting it, so a 0 here
        /// is always an explicitly assigned value.
        /// </summary>
        public int OrderBillID { get; set; } = -1;
        public bool IsService { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }
}
