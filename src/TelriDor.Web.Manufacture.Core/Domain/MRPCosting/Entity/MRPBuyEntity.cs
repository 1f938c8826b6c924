/*
 * One purchase suggestion row of an MRP run, serializable, marked EntityClass(LowerCaseKey =
 * true), and implementing IEntity and IDto. Besides the material, it carries quantities in the
 * base and the suggested unit, dates, the supplier and other partners, and price, discount and tax
 * amounts. It also holds the bill named by the Reach fields and the source bill keys it shares
 * with MRPComputeBillEntity.
 */
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity
{
    /// <summary>
    /// 采购需求计划: a purchase (or purchase request) suggestion of the MRP run (Bill_MRPBuy)
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class MRPBuyEntity : IEntity, IDto
    {
        public long ID { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public int PID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int MaterialPID { get; set; }
        public int UpMaterialPID { get; set; }
        public int BOMID { get; set; }
        /// <summary>
        /// Same BOMType enum as MRPComputeBillEntity.BOMType.
        /// </summary>
        public BOMType BOMType { get; set; }
        /// <summary>
        /// These three quantities are non-nullable and read as zero when never set.
        /// </summary>
        public decimal AccountQty { get; set; }
        public decimal WorkShopQty { get; set; }
        public decimal SubcontractQty { get; set; }
        /// <summary>净需求量 (base unit, and in the suggested unit)</summary>
        public decimal RequireQty { get; set; }
        /// <summary>
        /// Holds the same net requirement as RequireQty, in the suggested unit, so change both
        /// together; MQty pairs with Qty the same way.
        /// </summary>
        public decimal RequireMQty { get; set; }
        /// <summary>建议量 (base unit, and in the suggested unit)</summary>
        public decimal Qty { get; set; }
        public decimal MQty { get; set; }
        /// <summary>
        /// Nullable, unlike the quantities above, so a missing minimum stays distinct from a
        /// minimum of zero.
        /// </summary>
        public decimal? MinBuyQty { get; set; }
        public DateTime RequireDate { get; set; }
        /// <summary>
        /// Start and end dates are nullable, while RequireDate always holds a value.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>供应商</summary>
        public int BID { get; set; }
        public string BUserCode { get; set; }
        public string BFullName { get; set; }
        public int KID { get; set; }
        public string KUserCode { get; set; }
        public string KFullName { get; set; }
        public int WID { get; set; }
        public int WorkBID { get; set; }
        /// <summary>
        /// The Reach fields name one bill by code, type and number ID; only ReachQty is nullable.
        /// </summary>
        public decimal? ReachQty { get; set; }
        public string ReachBillCode { get; set; }
        public int ReachBillType { get; set; }
        public long ReachBillNumberID { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }
        public int MUID { get; set; }
        public string MUnit { get; set; }
        public decimal MUnitRate { get; set; }
        public string MUnitMsg { get; set; }
        public int RateType { get; set; }
        public bool IsAdjust { get; set; }
        public int CID { get; set; }
        /// <summary>
        /// Prices, totals, and discount and tax amounts are nullable. Prices come in plain, M, N
        /// and NM variants, and totals in plain and N variants.
        /// </summary>
        public decimal? Price { get; set; }
        public decimal? NPrice { get; set; }
        public decimal? MPrice { get; set; }
        public decimal? NMPrice { get; set; }
        public decimal? Total { get; set; }
        public decimal? NTotal { get; set; }
        /// <summary>税率 (17 is 17%)</summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// Discount and Tax are non-nullable, while MRPPtypeEntity's Discount, BuyTax and
        /// SubcontractTax are nullable, so copying them across needs a default.
        /// </summary>
        public decimal Discount { get; set; }
        public decimal? DiscountPrice { get; set; }
        public decimal? MDiscountPrice { get; set; }
        public decimal? NDiscountPrice { get; set; }
        public decimal? NMDiscountPrice { get; set; }
        public decimal? DiscountTotal { get; set; }
        public decimal? NDiscountTotal { get; set; }
        public decimal? TaxPrice { get; set; }
        public decimal? MTaxPrice { get; set; }
        public decimal? NTaxPrice { get; set; }
        public decimal? NMTaxPrice { get; set; }
        public decimal? TaxTotal { get; set; }
        public decimal? NTaxTotal { get; set; }
        public decimal? TaxMoney { get; set; }
        public decimal? NTaxMoney { get; set; }
        public int PriceSource { get; set; }
        /// <summary>
        /// Strings, matching MRPComputeBillEntity's four FromBill fields by name and type.
        /// </summary>
        public string FromBillnumberID { get; set; }
        public string FromBillType { get; set; }
        public string FromBillID { get; set; }
        public string FromBillCode { get; set; }
        public bool IsGenerate { get; set; }
        public int Level { get; set; }
        public int ParDetailID { get; set; }
        public int DetailID { get; set; }
        public string Remarks { get; set; }
        public int __RowIndex { get; set; }
        /// <summary>
        /// These nine unit fields match MRPPtypeEntity's by name and type.
        /// </summary>
        public int BuyUnitID { get; set; }
        public int SaleUnitID { get; set; }
        public int StockUnitID { get; set; }
        public decimal? BuyUnitRate { get; set; }
        public decimal? SaleUnitRate { get; set; }
        public decimal? StockUnitRate { get; set; }
        public decimal? BuyUnitMinBuyQty { get; set; }
        public decimal? SaleUnitMinBuyQty { get; set; }
        public decimal? StockUnitMinBuyQty { get; set; }
        public int ShowOrder { get; set; }
    }
}
