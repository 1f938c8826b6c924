/*
 * Controller for the purchase QC report query page. It publishes the brand, print and export
 * settings and a BuyQCItemsReportListDataProvider to the page, and exposes web methods for page
 * info and for a bill's load URL.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BaseModules;

namespace TelriDor.Web.ReportModules.Buy.BuyQCItemsReportList
{
    public class BuyQCItemsReportList : ReportBaseController<BuyQCItemsReportListPageParam>
    {
        public override void Initialize()
        {
            // Unlike BuyQcBillDetail, this sets the Context values and builds the provider before
            // base.Initialize runs.
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
            Context["isPrint"] = LimitSetting.LIMIT_BUY_QC_REPORT_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_BUY_QC_REPORT_EXPORT;
            Context["BuyQCItemsReportList"] = new BuyQCItemsReportListDataProvider(pageParams);
            base.Initialize();
        }

        [WebMethod]
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageID = "LIMIT_BUY_QC_REPORT_SEARCH", PageTitle = "采购质检报告查询" };
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)    
        {
            // Pure delegation to SelectorUtilsService for the given bill type.
            return SelectorUtilsService.GetLoadUrl(billtype);    
        }
    }
}
