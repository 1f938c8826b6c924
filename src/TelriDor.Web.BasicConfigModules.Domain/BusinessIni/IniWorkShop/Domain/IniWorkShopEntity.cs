/*
 * Plain mutable data holders for workshop stock entries. One header object per PID and WID pair
 * carries quantity, cost and naming text, and holds three child lists. Each child row repeats PID
 * and WID, so it can be matched back to its header on its own. Costing and FIFOStyle are plain
 * integers; nothing in these classes checks them or decides which list gets filled. List
 * properties start null until a caller assigns them.
 */
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniWorkShop.Domain
{
    public class IniWorkShopEntity
    {
        public int PID { get; set; }
        public int WID { get; set; }
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public string ProducingArea { get; set; }
        public string  PtypeUnits { get; set; }
        public int Costing { get; set; }
        public int FIFOStyle { get; set; }
        /// <summary>
        /// Each of these three lists is null, not empty, until set, so code walking them must check
        /// for null first.
        /// </summary>
        public List<IniWorkShopFIFO_1DetailEntity> FIFO_1_Detail { get; set; }
        public List<IniWorkShopFIFO_Up_DetailEntity> FIFO_Up_Detail { get; set; }
        public List<IniWorkShopDetailEntity> PublicEntity { get; set; }

    }


    public class IniWorkShopFIFO_1DetailEntity
    {
        public int ID { get; set; }
        public decimal BaseQty { get; set; }
        public decimal Qty { get; set; }
        /// <summary>
        /// Starts at -1 rather than 0, unlike the header's CostPrice, so an unassigned price reads
        /// as -1 and an explicit zero stays distinguishable.
        /// </summary>
        public decimal CostPrice { get; set; } = -1;
        public decimal CostTotal { get; set; }
        public int PID { get; set; }
        public int WID { get; set; }
        /// <summary>
        /// hasSerial is a string, not a bool, so its allowed values are whatever the writer stores.
        /// </summary>
        public string hasSerial { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }

    public class IniWorkShopFIFO_Up_DetailEntity
    {
        public int ID { get; set; }
        public decimal Qty { get; set; }
        /// <summary>
        /// Same -1 starting value as the other detail rows.
        /// </summary>
        public decimal CostPrice { get; set; } = -1;
        public decimal CostTotal { get; set; }
        public int PID { get; set; }
        public int WID { get; set; }
    }

    public class IniWorkShopDetailEntity
    {
        public int ID { get; set; }
        public int PID { get; set; }
        public int WID { get; set; }
        public int ItemID { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }

        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        /// <summary>
        /// Same -1 starting value, so a price left unset reads as -1 rather than 0.
        /// </summary>
        public decimal CostPrice { get; set; } = -1;
        public decimal CostTotal { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public decimal BaseQty { get; set; }
        public string hasSerial { get; set; }
    }
}
