/*
 * Holds the serializable filters and row values for the stock status tree report. The constructor
 * sets OperatorId from the session's EID, and StockStatusTreeDataProvider copies most of these
 * properties into its query parameters.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Tree
{
    [Serializable]
    public class StockStatusTreePageParam : PageBaseParams
    {
        public StockStatusTreePageParam()
        {
            // OperatorId defaults to the session EID at construction, and it is not among the
            // values SetQueryParams copies over.
            OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }
        public bool IsPreLayer { get; set; }
        public bool DisplayTrueStockData { get; set; }
        public string SID { get; set; }
        public string KID { get; set; }
        public string PCID { get; set; }
        public string PCFullName { get; set; }
        public bool DisplayStop { get; set; }
        public string UserCode { get; set; }
        public string PFullName { get; set; }
        public string pycode { get; set; }
        
        public string BTypeFullName { get; set; }
        public string UnitRate { get; set; }
        /// <summary>
        /// Quantity and price values are nullable decimals, so a missing value stays null instead
        /// of becoming 0.
        /// </summary>
        public decimal? Qty { get; set; }
        public string buFullName { get; set; }
        public decimal? KQty{ get; set; }
        public string kuFullName { get; set; }
        public decimal? LockQty { get; set; }
        public string StockStatu { get; set; }
        public decimal? FloatQty { get; set; }
        public string asuFullName { get; set; }
        public decimal? Price { get; set; }
        public decimal? Total { get; set; }
        public decimal? Customassist { get; set; }
        public string PID { get; set; }
        public string BrandID { get; set; }
        public string StockTypeID { get; set; }
        public int PriceType { get; set; }
        public bool DisplayZero { get; set; }
        public bool DisplayAllot { get; set; }
        public bool ShowStockStop { get; set; }
        public string SearchDate { get; set; }
        public string EntryCode { get; set; }
        public string Standard { get; set; }
        public string Type { get; set; }
        public string ProducingArea { get; set; }
        public string QueryTrueStock { get; set; }
        public string ParId { get; set; }
    }
    
}
