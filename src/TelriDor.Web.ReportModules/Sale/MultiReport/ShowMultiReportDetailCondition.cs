/*
 * Builds the condition page for the detail ledger. After base initialization, it puts a start and
 * an end date into Context, taking each from the page parameters when it is non-empty.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Sale.MultiReport
{
    public class ShowMultiReportDetailCondition : ReportBaseController<MultiDetailCondition>
    {

        public override void Initialize()
        {
            base.Initialize(); //Invoke parent method

            if (!string.IsNullOrEmpty(pageParams.startdate))
            {
                Context["startdate"] = pageParams.startdate;
            }
            else
            {
                // An empty or null start date falls back to the configured month process date.
                Context["startdate"] = TelriDor.Web.Config.StypeMonthProcSetting.MonthProcDate;
            }

            if (!string.IsNullOrEmpty(pageParams.enddate))
            {
                Context["enddate"] = pageParams.enddate;
            }
            else
            {
                // An empty end date defaults to the current server date, formatted as yyyy-MM-dd.
                DateTime date = DateTime.Now;
                string dateTime = date.ToString("yyyy-MM-dd");
                Context["enddate"] = dateTime;
            }
            
         
        }


        /// <summary>
        /// The title is fixed for the condition page.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            //设置报表标题
            return new ReportPageInfo
            {
                PageTitle = "明细账本查询条件"
            };
        }


    }
}
