/*
 * Holds one material's MRP settings: flags for buying, subcontracting and making it, a period for
 * each, its partners, warehouse and unit data. Unlike the two MRP row classes, it is only
 * Serializable, with no EntityClass attribute and no IEntity or IDto interfaces.
 */
using System;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity
{
    /// <summary>
    /// A material's MRP data (Gp_MRP_GetMRPPtypeInfos): how it is had, its periods, partners and units
    /// </summary>
    [Serializable]
    public class MRPPtypeEntity
    {
        public decimal? SubcontractTax { get; set; }
        /// <summary>
        /// The three flags are independent bools, so a material may have several of them set, or
        /// none.
        /// </summary>
        public bool IsOutBuy { get; set; }
        public bool IsSubcontract { get; set; }
        public bool IsSelfMade { get; set; }
        /// <summary>
        /// Periods are nullable ints, so an unset period stays null rather than zero.
        /// </summary>
        public int? BuyPeriod { get; set; }
        public int? ProductionPeriod { get; set; }
        public int? SubcontractPeriod { get; set; }
        public int WorkBID { get; set; }
        public string WorkBFullName { get; set; }
        public string WorkBUserCode { get; set; }
        public decimal? BuyTax { get; set; }
        public int DealBID { get; set; }
        public string DealBFullName { get; set; }
        public string DealBUserCode { get; set; }
        public decimal? Discount { get; set; }
        public int CID { get; set; }
        public int WID { get; set; }
        public string WFullName { get; set; }
        public string WUserCode { get; set; }
        public int KID { get; set; }
        public string KFullName { get; set; }
        public string KUserCode { get; set; }
        /// <summary>
        /// Nullable like MRPBuyEntity.MinBuyQty, so it can be assigned there directly.
        /// </summary>
        public decimal? MinBuyQty { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public int UID { get; set; }
        public int MUID { get; set; }
        /// <summary>
        /// The nine Buy, Sale and Stock unit fields match MRPBuyEntity's by name and type.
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
        public decimal? SubcontractPrice { get; set; }
    }
}
