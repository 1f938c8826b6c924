/*
 * A serializable opening-data record that mixes auto-properties with plain fields and carries both
 * Qty and FloatQty alongside cost values.
 */
using System;
using System.Data.SqlClient;
using TelriDor.Web.Models;
using TelriDor;
using IObjectClone = TelriDor.IObjectClone;

namespace TelriDor.Web.BillPublicService.Costing
{
    [Serializable()]
    public class OriginalIniDataEntity : IObjectClone
    {
        public int PID { get; set; }
        public int KID { get; set; }
        public int WID { get; set; }
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal{ get; set; }
        /// <summary>
        /// AllotStock, IsWorkShop and IsSubcontract are fields while the rest are properties, so
        /// property-only reflection skips these three.
        /// </summary>
        public int AllotStock;
        public int IsWorkShop;
        public int IsSubcontract;
        public int DealBID{ get; set; }
    }

}
