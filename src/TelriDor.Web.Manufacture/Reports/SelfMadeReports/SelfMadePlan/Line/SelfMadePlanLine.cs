/*
 * Sets up the production plan summary line report page. Initialize fills the shared Context with a
 * SelfMadePlanLineDataProvider built from the page parameters, plus export, print and detail-view
 * permission flags and the double-unit setting; GetPageInfo supplies the title.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadePlan.Line
{
    public class SelfMadePlanLine : ReportBaseController<SelfMadePlanLinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["DataSource"] = new SelfMadePlanLineDataProvider(base.pageParams);
            base.Context["isExport"] = LimitSetting.LIMIT_SELFMADEPLANLIST_EXPORT;
            base.Context["isPrint"] = LimitSetting.LIMIT_SELFMADEPLANLIST_PRINT;
            // isshowdetails uses the same permission that the detail page declares as its PageID.
            base.Context["isshowdetails"] = LimitSetting.LIMIT_SELFMADEPLANDETAIL_SEARCH;
            base.Context["isUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "生产计划汇总线性表"
            };
        }
    }
}
