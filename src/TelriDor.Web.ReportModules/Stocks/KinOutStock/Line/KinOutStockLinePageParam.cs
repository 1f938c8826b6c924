/*
 * Serializable parameter set for the in/out stock line report. The initializers supply defaults
 * for values the page does not set, such as a column page size of 5, ParId "1", UnitConvert "3"
 * and ShowStock 1.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using System;

namespace TelriDor.Web.ReportModules.Stocks.KinOutStock.Line
{
    [Serializable]
    public class KinOutStockLinePageParam : PageBaseParams
    {
        public int operatorid { get; set; }

        /// <summary>
        /// ColumnPageIndex starts at 0 and the provider sends it plus one; a ColumnPageSize of 0 or
        /// less leaves the provider's own size.
        /// </summary>
        public int ColumnPageIndex { get; set; }
        public int ColumnPageSize { get; set; } = 5;

        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string ParId { get; set; } = "1";
        public string PID { get; set; }
        public string PCID { get; set; }
        public string BrandID { get; set; }
        public string StockTypeID { get; set; }
        public string Flag { get; set; } = "0";
        public string KID { get; set; }
        public int SID { get; set; } = 1;
        public string UnitConvert { get; set; } = "3";

        public int Print { get; set; }
        public int ShowStock { get; set; } = 1;

        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string EntryCode { get; set; }
        public string ProducingArea { get; set; }
        public string Type { get; set; }
        public string Standard { get; set; }
    }
}
