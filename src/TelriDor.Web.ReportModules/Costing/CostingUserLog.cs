/*
 * Controller for the costing log report. Initialize puts a CostingUserLogDataProvider, the
 * salesman-type flag, print and export flags that are always on, and a month-to-date default range
 * into Context. GetPageInfo supplies the report's ID and title.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Costing.CostingUserLogProvider;

namespace TelriDor.Web.ReportModules.Costing
{
    /// <summary>
    /// 成本计算日志
    /// </summary>
    public class CostingUserLog : ReportBaseController<UserLogParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["CostingUserLogDataSource"] = new CostingUserLogDataProvider(pageParams);
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["isPrint"] = true;
            Context["isExport"] = true;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
        }

        /// <summary>
        /// 获取报表信息
        /// </summary>
        /// <returns>报表信息内容。</returns>
        public override ReportPageInfo GetPageInfo()
        {
            // The PageID reuses the name of the costing-log search permission.
            return new ReportPageInfo()
            {
                PageID = "LIMIT_COSTINGLOG_BILL_SEARCH",
                PageTitle = "成本计算日志",
            };
        }
    }
}
