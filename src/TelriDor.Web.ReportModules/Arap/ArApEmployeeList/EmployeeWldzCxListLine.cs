/*
 * Sets up the employee ledger line-chart page. Initialize fills the page context with the date
 * range, the print and export permission flags, a payable or receivable title chosen by Ntype, and
 * a ListLineDataProvider built from the same page parameters. GetPageInfo returns the matching
 * title.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.UI;
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Models;


namespace TelriDor.Web.ReportModules.Arap.ArApEmployeeList
{
    public class EmployeeWldzCxListLine : ReportBaseController<ListLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // When the caller gives no range, the line chart defaults to the month-processing date
            // up to today.
            Context["startdate"] = pageParams.StartDate ?? StypeMonthProcSetting.MonthProcDate;
            // The end date defaults to today's date in FormatCN text form, independently of
            // whether a start date was given.
            Context["enddate"] = pageParams.EndDate ?? DateTime.Now.FormatCN();
            Context["isprint"] = LimitSetting.LIMIT_EMPLOYEEWLDZ_PRINT;
            Context["isexport"] = LimitSetting.LIMIT_EMPLOYEEWLDZ_EXPORT;
            // Ntype 1 means payable; every other value falls through to the receivable title.
            if (pageParams.Ntype == 1)
                Context["title"] = "职员往来应付线性表";
            else
                Context["title"] = "职员往来应收线性表";
            // The provider gets pageParams unchanged, so the date defaults above reach only the
            // context, not the query.
            Context["EmployeeWldzCxLineDataSource"] = new ListLineDataProvider(pageParams);
        }

        /// <summary>
        /// Only PageTitle is set here, with no PageID, and it follows the same Ntype rule as
        /// Initialize.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            if (pageParams.Ntype == 1)
                return new ReportPageInfo
                {
                    PageTitle = "职员往来应付线性表"
                };
            else
                return new ReportPageInfo
                {
                    PageTitle = "职员往来应收线性表"
                };
        }
    }
}
