/*
 * Controller for the receipt statistics detail report. Initialize passes aname and ename from the
 * page parameters to the view, along with the print and export permission flags and a
 * CheckeSkDetailDataProvider built from the same parameters. GetLoadUrl lets the page ask for the
 * URL that opens a bill of a given type.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core;

namespace TelriDor.Web.ReportModules.Arap.ArApCheckeSkList
{
    public class CheckeSkDetail : ReportBaseController<CheckeSkDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["aname"] = this.pageParams.aname;
            this.Context["ename"] = this.pageParams.ename;
            this.Context["isPrint"] = LimitSetting.LIMIT_BILLCHECKE_ARAP_PRINT;
            this.Context["isExport"] = LimitSetting.LIMIT_BILLCHECKE_ARAP_EXPORT;
            this.Context["CheckeSkDetailDataSource"] = new CheckeSkDetailDataProvider(this.pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "制单人收款统计明细表"
            };
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates directly to SelectorUtilsService, passing the bill type unchanged.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
