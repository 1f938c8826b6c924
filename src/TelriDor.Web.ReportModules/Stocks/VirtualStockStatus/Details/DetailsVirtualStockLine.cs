/*
 * Report page controller for the page titled "明细虚拟库存查询报表". Initialize places a
 * DetailsVirtualStockLineDataProvider built from pageParams into Context, along with the export
 * and print limit settings. The constructor resolves IPublicAppService and fills DtColumns.
 */
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Details
{
    public class DetailsVirtualStockLine : ReportBaseController<DetailsVirtualStockLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["DetailsVirtualStockLineDataSource"] = new DetailsVirtualStockLineDataProvider(pageParams);
            Context["isExport"] = LimitSetting.LIMIT_STOCK_VIRTUALINVENTORYSCHEDULE_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_STOCK_VIRTUALINVENTORYSCHEDULE_PRINT;
        }
        public override ReportPageInfo GetPageInfo()
        {
            var pageInfo = new ReportPageInfo
            {
                PageTitle = "明细虚拟库存查询报表"
            };
            return pageInfo;
        }
        public IPublicAppService PublicAppService { get; }
        public DetailsVirtualStockLine()
        {
            this.PublicAppService = base.Resolve<IPublicAppService>();
            // The column list is fetched once, at construction. It is keyed by the fixed name
            // "stockStatus" and the session EID, not by this page's own type.
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("stockStatus", SessionManager.EID);
        }
    }
}
