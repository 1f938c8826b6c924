/*
 * A report page for subcontract quality-inspection items. Initialize puts the user's brand
 * setting, the print and export limits and a data provider built from the page parameters into
 * Context, and then hands over to the base controller. Two web methods return the page's ID and
 * title, and the load URL for a given bill type.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.ReportModules;
using TelriDor.Web.Manufacture;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractQCItemsReportList
{
    public class SubcontractQCItemsReportList : ReportBaseController<SubcontractQCItemsReportListPageParam>
    {

        public override void Initialize()
        {
            this.Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
            this.Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACT_QC_REPORT_PRINT;
            this.Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACT_QC_REPORT_EXPORT;

            // The provider keeps a reference to pageParams from this point, so the parameters must
            // be populated before Initialize runs.
            this.Context["SubcontractQCItemsReportList"] = new SubcontractQCItemsReportListDataProvider(this.pageParams);

            // The base initialization runs last, so every Context entry above is already set when
            // it runs.
            base.Initialize();
        }

        [WebMethod]
        public override ReportPageInfo GetPageInfo()
        {
            var pageinfo = new ReportPageInfo()
            {
                PageID = "LIMIT_SUBCONTRACT_QC_REPORT_SEARCH",
                PageTitle = "委外加工质检报告查询"
            };

            return pageinfo;
        }

        /// <summary>
        /// 获取单据加载Url
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The work is delegated unchanged to the shared selector service, so every report that
            // uses it resolves bill types the same way.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
