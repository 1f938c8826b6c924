/*
 * Report filters kept as strings. StartDate and EndDate hold 'yyyy-MM-dd' text, and the ids go
 * unchanged to the stored procedure.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stat.StatReport
{
    [Serializable]
    public class StatReportPageParam : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string SID { get; set; }
        public string KID { get; set; }
        public string DID { get; set; }
    }
}
