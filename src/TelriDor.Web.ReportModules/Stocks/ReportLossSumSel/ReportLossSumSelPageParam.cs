/*
 * Filters for the summary report, all strings, which ReportLossSumSelDataProvider passes on as
 * @kid, @startdate, @enddate, @showkcinfo and @unitconvert.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stocks.ReportLossSumSel
{
    [Serializable]
    public class ReportLossSumSelPageParam : PageBaseParams
    {
        public string kid { get; set; }
        public string startdate { get; set; }
        public string enddate { get; set; }
        public string showkcinfo { get; set; }
        public string unitconvert { get; set; }
    }
}
