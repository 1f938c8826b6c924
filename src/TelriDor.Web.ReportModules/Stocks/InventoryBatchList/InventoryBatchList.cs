/*
 * Controller for a stock batch-number detail report that requires login. The constructor resolves
 * the public app service and loads the visible grid columns for the current session. Initialize
 * then fills the page context with a data provider built from the page parameters, plus export,
 * print and cargo-space flags read from settings.
 */
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Stocks.InventoryBatchList
{
    /// <summary>
    /// StockInventoryBatchList
    /// 库存批次明细表
    /// </summary>
    [NeedLogin()]
    public class InventoryBatchList : ReportBaseController<InventoryBatchListPageParam>
    {
        public IPublicAppService PublicAppService { get; }
        public InventoryBatchList()
        {
            PublicAppService = Resolve<IPublicAppService>();
            // Columns are looked up under the "stockStatus" key for the session EID, the same key
            // the free-item report controller uses.
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("stockStatus", SessionManager.EID);

        }
        public override void Initialize()
        {
            base.Initialize();
            // The provider is created after base.Initialize and receives base.pageParams.
            this.Context["DataSource"] = new InventoryBatchListDataProvider(base.pageParams);
            this.Context["isExport"] = LimitSetting.LIMIT_STOCK_GOODSNUMBER_DETAIL_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_STOCK_GOODSNUMBER_DETAIL_PRINT;
            this.Context["ReportSettings_ShowCargo"] = UserConfigSetting.mngcargospace;
        }

        private void BindData()
        {
        }

        public override ReportPageInfo GetPageInfo()
        {
            var pageParam = new ReportPageInfo
            {
                PageID = "LIMIT_STOCKBATCH_QUERY",
                PageTitle = "库存批号明细表"
            };
            return pageParam;
        }
    }
}
