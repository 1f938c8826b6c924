/*
 * Carries the tree-table filters: the same fields as the line-table parameters, plus
 * IsDoubleClick.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.BillIndexStatReport.BillIndexStatReportList
{
    [Serializable]
    public class BillIndexStatReportListPageParam : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string EID { get; set; }
        /// <summary>
        /// The default parid; on a drill-down the provider copies only this field from the incoming
        /// request.
        /// </summary>
        public string parid = "00000";
        public string KInID { get; set; }

        public string KOutID { get; set; }

        public string BillCode { get; set; }

        public string Comment { get; set; }
        /// <summary>
        /// Any non-empty value makes SetQueryParams treat the request as a drill-down, while null
        /// or empty means a new search.
        /// </summary>
        public string IsDoubleClick { get; set; }
    }
}
