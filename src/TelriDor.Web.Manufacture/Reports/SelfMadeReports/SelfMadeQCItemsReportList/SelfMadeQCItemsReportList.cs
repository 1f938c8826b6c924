/*
 * Builds the QC items report page: Initialize puts the brand setting, the print and export
 * permissions and a data provider into Context, and two web methods return the page identity and
 * the load URL for a bill type.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeQCItemsReportList
{
    public class SelfMadeQCItemsReportList : ReportBaseController<SelfMadeQCItemsReportListPageParam>
    {
        public override void Initialize()
        {
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADE_QC_REPORT_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SELFMADE_QC_REPORT_EXPORT;
            // The provider is built from the current pageParams, and this happens before
            // base.Initialize runs.
            Context["SelfMadeQCItemsReportList"] = new SelfMadeQCItemsReportListDataProvider(pageParams);
            base.Initialize();
        }

        [WebMethod]
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageID = "LIMIT_SELFMADE_QC_REPORT_SEARCH", PageTitle = "生产质检报告查询" };
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The bill type is passed through unchanged, and the URL comes entirely from the
            // shared selector service.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
