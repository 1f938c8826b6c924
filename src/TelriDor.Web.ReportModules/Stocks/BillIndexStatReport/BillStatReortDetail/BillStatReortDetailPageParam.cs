/*
 * Holds the detail query's date range, detail type and PID; the provider keeps PID from its stored
 * parameters rather than taking it from later requests.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.BillIndexStatReport.BillStatReortDetail
{
    [Serializable]
    public class BillStatReortDetailPageParam : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int DetailType { get; set; }
        public int PID { get; set; }
    }
}
