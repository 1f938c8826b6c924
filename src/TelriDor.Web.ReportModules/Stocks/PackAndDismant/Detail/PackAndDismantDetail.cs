/*
 * Sets up the detail report page. Initialize copies the requested date range, the IfSType setting
 * and the print and export limit flags into the page Context, and attaches a
 * PackAndDismantDetailDataProvider built from the same page params. GetLoadUrl is an Ajax method
 * that returns the load URL for a bill type.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using Galbenia.Web.Ajax;
namespace TelriDor.Web.ReportModules.Stocks.PackAndDismant.Detail
{
    public class PackAndDismantDetail : ReportBaseController<PackAndDismantDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["startDate"] = base.pageParams.StartDate;
            this.Context["endDate"] = base.pageParams.EndDate;
            this.Context["showStype"] = TelriDor.Web.Config.UserConfigSetting.IfSType;

            this.Context["isPrint"] =TelriDor.Web.Config.LimitSetting.LIMIT_QP_PACKAGESTAT_PRINT;
            this.Context["isExport"] =TelriDor.Web.Config.LimitSetting.LIMIT_QP_PACKAGESTAT_EXPORT;
            this.Context["DataSource"] = new PackAndDismantDetailDataProvider(pageParams);
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "组装拆卸统计明细表"
            };
        }

        /// <summary>
        /// Marked as a web method so page script can request a bill's load URL by bill type;
        /// SelectorUtilsService does the lookup.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
