/*
 * Condition page for the purchase detail ledger that puts a start date and an end date into the
 * page context, taking each from the page parameters when given.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules;
using TelriDor.Web.ReportModules.Buy.BuyMultiReport;
using System;

namespace TelriDor.Web.ReportModules.Buy.BuyMultiReport
{
    /// <summary>
    /// 购货综合单据合计 
    /// 查看明细账本-条件页面
    /// </summary>
    public class BuyMultiReportShowMultiReportDetailCondition : ReportBaseController<MultiDetailCondition>
    {
        public override void Initialize()
        {
            base.Initialize();
            if (!string.IsNullOrEmpty(pageParams.startdate))
            {
                Context["startdate"] = pageParams.startdate;
            }
            else
            {
                // With no start date given, it falls back to the month-processing date from
                // configuration.
                Context["startdate"] = Config.StypeMonthProcSetting.MonthProcDate;
            }
            if (!string.IsNullOrEmpty(pageParams.enddate))
            {
                Context["enddate"] = pageParams.enddate;
            }
            else
            {
                // With no end date given, it uses today, formatted yyyy-MM-dd to match the string
                // form of the start date.
                var dateNow = System.DateTime.Now;
                var endDate = dateNow.ToString("yyyy-MM-dd");
                Context["enddate"] = endDate;
            }
        }

        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new TelriDor.Web.Core.Pages.ReportPageInfo()
            {
                PageTitle = "明细账本查询条件"
            };
        }
    }
}
