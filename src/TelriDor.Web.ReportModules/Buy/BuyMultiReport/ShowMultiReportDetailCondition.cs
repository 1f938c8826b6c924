/*
 * Prepares the condition page for the detail ledger query by putting start and end dates into
 * Context. A date supplied in the page parameters is used as given. Otherwise the start date falls
 * back to the month-processing date and the end date to today's local date in yyyy-MM-dd form.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Buy.BuyMultiReport
{
    public class ShowMultiReportDetailCondition : ReportBaseController<MultiDetailCondition>
    {
        public override void Initialize()
        {
            base.Initialize();
            // A null or empty start date falls back to StypeMonthProcSetting.MonthProcDate.
            if (!string.IsNullOrEmpty(pageParams.startdate))
            {
                Context["startdate"] = pageParams.startdate;
            }
            else
            {
                Context["startdate"] = StypeMonthProcSetting.MonthProcDate;
            }
            if (!string.IsNullOrEmpty(pageParams.enddate))
            {
                Context["enddate"] = pageParams.enddate;
            }
            else
            {
                // The fallback end date is the server's current local date, formatted
                // year-month-day with zero padding.
                var s = DateTime.Now;
                string ss = s.ToString("yyyy-MM-dd");
                Context["enddate"] = ss;
            }
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "明细账本查询条件"
            };
        }
    }

    [Serializable]
    public class MultiDetailCondition : PageBaseParams
    {
        public string startdate { get; set; }
        public string enddate { get; set; }
    }
}
