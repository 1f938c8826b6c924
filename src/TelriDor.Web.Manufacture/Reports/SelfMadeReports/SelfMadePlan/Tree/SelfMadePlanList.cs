/*
 * Page controller for the 生产计划汇总表 summary report. It places the data provider, the export and
 * print permissions, the detail-search permission and the double-unit setting in Context, and
 * returns the page's permission ID and title.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadePlan.Tree
{
    public class SelfMadePlanList : ReportBaseController<SelfMadePlanListPageParams>
    {
        public override void Initialize()
        {
            // Runs before the Context entries are set, the reverse of SelfMadePQSendBillDetail,
            // where the base call comes last.
            base.Initialize();
            // 汇总表数据源
            Context["DataSource"] = new SelfMadePlanListDataProvider(pageParams);

            Context["isExport"] = LimitSetting.LIMIT_SELFMADEPLANLIST_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADEPLANLIST_PRINT;
            //编辑功能控制按钮是否显示
            Context["isshowdetails"] = LimitSetting.LIMIT_SELFMADEPLANDETAIL_SEARCH;
            // 生产计划单列表:是否显示辅数量和辅单价(实际生产:保存)
            Context["IsShowFloat"] = UserConfigSetting.DoubleUnit;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SELFMADEPLANLIST_SEARCH",
                PageTitle = "生产计划汇总表"
            };
        }
    }
}
