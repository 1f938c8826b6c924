/*
 * Holds the filters for the line-table statistics query; the line provider copies each one into
 * the SQL parameter of the same name.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.BillIndexStatReport.BillIndexStatReportLine
{
    [Serializable]
    public class BillIndexStatReportLinePageParam : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string EID { get; set; }
        public string parid = "00000";
        public string KInID { get; set; }

        public string KOutID { get; set; }

        public string BillCode { get; set; }

        public string Comment { get; set; }
    }
}
