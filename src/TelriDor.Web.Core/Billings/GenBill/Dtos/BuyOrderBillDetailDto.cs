/*
 * Serializable flat record of one purchase-order bill detail line. It holds ids, quantities,
 * prices and totals in plain, discounted and taxed forms, M- and Float-prefixed unit fields, and
 * links to a source bill. It has only auto-properties: nothing is computed, checked or kept
 * consistent here.
 */
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Core.Billings.GenBill.Dtos
{
    /// <summary>
    /// Marks the type for runtime serialization, which covers every auto-property's backing field.
    /// </summary>
    [Serializable]
    public class BuyOrderBillDetailDto
    {
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        /// <summary>
        /// BillDate and ReachDate are plain strings, so no date format is enforced by this type.
        /// </summary>
        public string BillDate { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int KID { get; set; }
        public int SID { get; set; }
        public int UID { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Each price and total has an N-prefixed twin. They are separate properties, and nothing
        /// here keeps the pairs in step.
        /// </summary>
        public decimal NPrice { get; set; }
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public decimal Discount { get; set; }
        public string Remarks { get; set; }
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
        public string Comment { get; set; }
        public int CargoID { get; set; }
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// FromBillType is the BillType enum, while BillType above is an int, so copying between
        /// them needs a conversion.
        /// </summary>
        public BillType FromBillType { get; set; }
        public int FromBillID { get; set; }
        public int ItemID { get; set; }
        public bool IsService { get; set; }
        public string PriceSource { get; set; }
    }
}
