/*
 * Sets up the tree-table view of the bill statistics and defaults both the displayed range and the
 * queried range to today.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.Stocks.BillIndexStatReport.BillIndexStatReportList
{
    public class BillIndexStatReportList : ReportBaseController<BillIndexStatReportListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Today's date in yyyy-MM-dd form goes to both the context and pageParams. pageParams
            // has to be set before the provider is built below, so the first query covers today
            // only, with the same value as start and end.
            var todayTime = DateTime.Now.ToString("yyyy-MM-dd");
            Context["startdate"] = todayTime;
            Context["enddate"] = todayTime;

            pageParams.StartDate = todayTime;
            pageParams.EndDate = todayTime;

            Context["DataSource"] = new BillIndexStatReportListDataProvider(pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "生产拆装单统计【树形表】"
            };
        }

    }
}
