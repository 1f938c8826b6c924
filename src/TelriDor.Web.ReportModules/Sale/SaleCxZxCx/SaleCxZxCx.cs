/*
 * Sets up the best-selling or slow-selling goods report, choosing between them by whether SaleFlag
 * is "1". Initialize fills the page context with default dates, labels, the flag and a data
 * provider built from the same page parameters. GetPageInfo gives the page ID and title. Any flag
 * other than "1", including null, gets the slow-selling wording.
 */
using Galbenia.Web.Script;
using Galbenia.Web;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;

using Galbenia.Web.Script.UI;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Sale.SaleCxZxCx
{
    public class SaleCxZxCx : ReportBaseController<SaleCxZxCxPageParams>
    {
		public override void Initialize()
		{
			base.Initialize();
            base.Context["startdate"] = UserConfigSetting.MothFirstDay;
            base.Context["enddate"] = UserConfigSetting.NowDate;
            base.Context["SaleCxZxCxDataSource"] = new SaleCxZxCxDataProvider(this.pageParams);
            Context["btnname"] = pageParams.SaleFlag=="1"?"畅销":"滞销";
            Context["saleflag"] = pageParams.SaleFlag;
            Context["stype"] = UserConfigSetting.IfSType;
            Context["title"] = pageParams.SaleFlag == "1" ? "畅销商品分析" : "滞销商品分析";
            // The flag is also wrapped in its own hash object under "obj", so the page gets it
            // both as a plain value and as an object.
            HashObject obj = new HashObject();
            obj["saleflag"] = pageParams.SaleFlag;
            Context["obj"] = obj;
        }

        public override ReportPageInfo GetPageInfo()
        {
            // The page ID is the same for either flag. For "0" the title expression resolves to
            // "滞销商品分析".
            if (pageParams.SaleFlag == "0")
            {
                return new ReportPageInfo()
                {
                    PageID = "LIMIT_UNSALABLE_PTYPE",
                    PageTitle = pageParams.SaleFlag == "1" ? "畅销商品分析" : "滞销商品分析"
                };
            }
            else
            {
                return new ReportPageInfo()
                {
                    PageID = "LIMIT_UNSALABLE_PTYPE",
                    PageTitle = pageParams.SaleFlag == "1" ? "畅销商品分析" : "滞销商品分析"
                };
            }
        }
    }
}
