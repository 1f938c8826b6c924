/*
 * Carries one row of bill detail data as a flat set of settable properties, with no methods,
 * validation or derived values. Every member is an auto-property, so a new instance holds zero
 * numbers, false flags and null strings until a caller assigns them. Nothing here checks that
 * related values agree.
 */
using System;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
    public class BuyOrderBillDetailEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        /// <summary>
        /// Date values such as BillDate are kept as strings, so this class does no parsing or
        /// format check, and any text, including null, is accepted.
        /// </summary>
        public string BillDate { get; set; }
        public int ID { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int KID { get; set; }
        public int SID { get; set; }
        public int UID { get; set; }
        /// <summary>
        /// Quantities and amounts use decimal, which keeps base-10 values exact, so a value like
        /// 0.1 is stored without binary rounding.
        /// </summary>
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal NPrice { get; set; }
        /// <summary>
        /// Total is stored as given, not computed from Qty and Price: with Qty 3 and Price 2.5,
        /// Total stays 0 until the caller sets it to 7.5.
        /// </summary>
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public decimal Discount { get; set; }
        public String Remarks { get; set; }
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
        /// The M-prefixed and Float-prefixed groups each carry their own unit id, rate, message and
        /// quantity alongside UID and Qty, and none of these values is recomputed from the others
        /// here.
        /// </summary>
        public int MUID { get; set; }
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
        public string ReachDate { get; set; }
        public decimal ReachQty { get; set; }
        public decimal ReachFloatQty { get; set; }
        public decimal ReachDiscountTotal { get; set; }
        public decimal ReachNDiscountTotal { get; set; }
        public decimal ReachTaxTotal { get; set; }
        public decimal ReachNTaxTotal { get; set; }
        public decimal ReferQty { get; set; }
        public string Comment { get; set; }
        public int CargoID { get; set; }
        public int FromBillNumberID { get; set; }
        /// <summary>
        /// The type is written with its full namespace because a plain BillType here would resolve
        /// to the int property declared above rather than to the model type.
        /// </summary>
        public TelriDor.Web.Models.BillType FromBillType { get; set; }
        public int FromBillID { get; set; }
        public int RequestBillNumberID { get; set; }
        public int RequestBillID { get; set; }
        public int AskBillNumberID { get; set; }
        public int AskBillID { get; set; }
        public int ItemID { get; set; }
        public decimal GoodsCostPrice { get; set; }
        public int GoodsCostOrder { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public bool IsGift { get; set; }
        public bool IsService { get; set; }
        public string PriceSource { get; set; }
        public int ShowOrder { get; set; }
        public string Serial { get; set; }
        /// <summary>
        /// IfSerial is an int rather than a bool, so any integer can be stored in it, not only 0 or
        /// 1.
        /// </summary>
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        /// <summary>
        /// IsStop, IsDone and the other bool flags start as false, so a newly created row has all
        /// of them off until they are set.
        /// </summary>
        public bool IsStop { get; set; }
        public bool IsGoodsBillRefer { get; set; }
        public bool IsDone { get; set; }
        public string StopReason { get; set; }
        public int PriceRuleID { get; set; }
        public int PriceDetailID { get; set; }
        public decimal ReferCostPrice { get; set; }
        public int DelayType { get; set; }
        public int DelayDay { get; set; }
        public string DelayDate { get; set; }
        public bool CanAlert { get; set; }
    }
}
