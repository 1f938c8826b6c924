/*
 * Serializable page parameters: KIDs plus HasDataSource take precedence over the warehouses saved
 * for ReportType.
 */
using System;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockDoneCompute
{
    [Serializable]
    public class StockConfigPageParams : TelriDor.Web.Core.Pages.PageBaseParams
    {
        public bool IsView { get; set; }
        public bool HasDataSource { get; set; }

        public string KIDs { get; set; }
        public int ReportType { get; set; }
    }
}
