/*
 * Sets up the stock distribution report page. Initialize fills the page context with a data
 * provider built from the current page parameters, an in-transit display flag, and the goods print
 * and export permission settings. GetPageInfo supplies the page title.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.ReportModules.Stocks.StockStatus;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Distribute
{
    public class StockDistribute : ReportBaseController<StockDistributePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            //在途库存
            base.Context["IsUseAllotOnPassage"] = UserConfigSetting.UseGoodsAllotIntranAndCheck && base.pageParams.DisplayAllot;
            // The provider is built from the same pageParams that the in-transit flag above reads.
            base.Context["StockDistributeDataSource"] = new StockDistributeDataProvider(base.pageParams);
            // The isPrint and isExport entries pass the goods print and export limit settings
            // through to the page unchanged.
            base.Context["isPrint"] = LimitSetting.LIMIT_GOODS_PRINT;
            base.Context["isExport"] = LimitSetting.LIMIT_GOODS_EXPORT;
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "库存分布表"
            };
        }
    }
}
