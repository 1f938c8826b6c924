/*
 * Controller for the 营业任意时间报表 report, guarded by the SeePage permission check. Initialize sets a
 * default date range and builds the data provider.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stat.StatReport
{
    [AuthorityProvider(typeof(StatReportLimitValidator), StatReportPagePowerItem.SeePage)]
    [NeedLogin]
    public class StatReport : ReportBaseController<StatReportPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The range runs from the first day of the current month to today, both as
            // 'yyyy-MM-dd', so on the 17th it covers days 1 to 17. These dates overwrite whatever
            // base.Initialize loaded into pageParams. They are set before the provider is built,
            // so its first query uses them.
            var dt = DateTime.Now;
            string startdate = new DateTime(dt.Year, dt.Month, 1).ToString("yyyy-MM-dd");
            string enddate = dt.ToString("yyyy-MM-dd");

            Context["startdate"] = startdate;
            Context["enddate"] = enddate;
            pageParams.StartDate = startdate;
            pageParams.EndDate = enddate;
            Context["DataSource"] = new StatReportDataProvider(pageParams);
            Context["IsVisibleSType"] = false;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageID = "LIMIT_QP_YYYEARREPORT_SEARCH", PageTitle = "营业任意时间报表" };
        }
    }
}
