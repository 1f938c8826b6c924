/*
 * Filters for the detail report. Unlike the summary parameters, it adds sid and pid and has no
 * unitconvert. All values are kept as strings.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stocks.ReportLossSumSel
{
    [Serializable]
    public class ReportLossSumSelDetailPageParam : PageBaseParams
    {
        public string sid { get; set; }
        public string kid { get; set; }
        public string pid { get; set; }
        public string startdate { get; set; }
        public string enddate { get; set; }
        public string showkcinfo { get; set; }
    }
}
