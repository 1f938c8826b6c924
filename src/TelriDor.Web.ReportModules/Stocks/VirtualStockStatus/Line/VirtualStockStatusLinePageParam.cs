/*
 * Serializable holder for the report's filter, unit and sort options, which
 * VirtualStockStatusLineDataProvider copies into its query before calling the stored procedure.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Line
{
    [Serializable]
    public class VirtualStockStatusLinePageParam : PageBaseParams
    {
        /// <summary>
        /// OperatorID is taken from the session EID when the object is constructed.
        /// </summary>
        public VirtualStockStatusLinePageParam()
        {
            OperatorID = SessionManager.EID;
        }
        public int OperatorID { get; set; }
        public string KID { get; set; }
        public string PCID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string PID { get; set; }
        public string EntryCode { get; set; }
        public string Standard { get; set; }
        public string Type { get; set; }
        public string ProducingArea { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string SID { get; set; }
        public int ShowStockStop { get; set; }
        public int ShowZeroQty { get; set; }
        public string Period { get; set; }
        /// <summary>
        /// Decides in GetResultTable whether quantity columns are strings that may hold mixed-unit
        /// text or decimals.
        /// </summary>
        public bool IfDisplayUnit { get; set; }
        public string OrderType { get; set; }
        public string ParId { get; set; }
        public string BillType { get; set; }
        public string UnitConvert { get; set; } = "3";
        public string BrandID { get; set; }
        public string StockTypeID { get; set; }
        public int ShowStop { get; set; }
    }
}
