/*
 * Controller for the stock free-item detail report that requires login. Like the batch report, it
 * resolves the public app service and the visible grid columns in the constructor. Initialize then
 * puts a data provider and feature flags from user config and permission settings into the page
 * context for the view.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Stocks.InventoryItemList
{

    /// <summary>
    /// StockInventoryItemList
    /// 库存自由项明细表
    /// </summary>
    [NeedLogin()]
    public class InventoryItemList : ReportBaseController<InventoryItemListPageParam>
    {
        #region property
        public IPublicAppService PublicAppService { get; }
        #endregion
        public InventoryItemList()
        {
            PublicAppService = Resolve<IPublicAppService>();
            // Same "stockStatus" column key as the batch-number report.
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("stockStatus", SessionManager.EID);

        }
        public override void Initialize()
        {
            base.Initialize();
            this.Context["isfreeitem"] = UserConfigSetting.IsFreeItem;
            this.Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
            this.Context["DataSource"] = new InventoryItemListDataProvider(base.pageParams);
            this.Context["isExport"] = LimitSetting.LIMIT_STOCKITEMDETAIL_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_STOCKITEMDETAIL_PRINT;
            // IsUseAllotOnpassage reads the same UseGoodsAllotIntranAndCheck setting that the data
            // provider uses to decide whether @IncludeAllot comes from the page or is forced to 0.
            this.Context["IsUseAllotOnpassage"] = UserConfigSetting.UseGoodsAllotIntranAndCheck;
            Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
        }

        private void BindData()
        {
        }

        public override ReportPageInfo GetPageInfo()
        {
            var pageParam = new ReportPageInfo
            {
                PageID = "LIMIT_STOCKITEMDETAIL_SEARCH",
                PageTitle = "库存自由项明细表"
            };
            return pageParam;
        }
    }
}
