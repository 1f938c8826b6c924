/*
 * Sets up the workshop material stock tree report page. Initialize runs the base setup and turns
 * off IsPreLayer. It then builds the data provider on the same pageParams object, so the provider
 * sees that setting. Last, it publishes permission and configuration flags into Context for the
 * page script to read. GetPageInfo supplies the permission page ID and title, and ShowCostPrice
 * lets the page ask for cost-price visibility.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.Tree
{
    public class WorkShopMaterialList : ReportBaseController<WorkShopMaterialListPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Set before the provider is constructed on the next line, because the provider keeps
            // this same params instance.
            pageParams.IsPreLayer = false;
            Context["StockStatusTreeDataSource"] = new WorkShopMaterialListDataProvider(pageParams);

            Context["checkitemdetails"] = TelriDor.Web.Config.UserConfigSetting.IsFreeItem && TelriDor.Web.Config.LimitSetting.LIMIT_WORKSHOPITEMDETAIL_SEARCH;
            Context["checkdetails"] = TelriDor.Web.Config.LimitSetting.LIMIT_WORKSHOPMATERIALDETAIL_SEARCH;//显示车间物料库存明细表
            //序列号明细权限
            Context["isSerialShow"] = TelriDor.Web.Config.UserConfigSetting.SerialNumberFunction && TelriDor.Web.Config.LimitSetting.LIMIT_SERIAL_DEAL_SEARCH;
            Context["isExport"] = TelriDor.Web.Config.LimitSetting.LIMIT_WORKSHOPMATERIALLIST_EXPORT;//导出权限
            Context["isPrint"] = TelriDor.Web.Config.LimitSetting.LIMIT_WORKSHOPMATERIALLIST_PRINT;//打印权限
            // True whenever Costing is nonzero. When Costing is 0, it is true only if goods
            // numbers, valid dates or produce dates are in use. For example, Costing 0 with only
            // IfUseValidDate on gives true.
            Context["isshowbitch"] = TelriDor.Web.Config.UserConfigSetting.Costing != 0 || TelriDor.Web.Config.UserConfigSetting.Costing == 0 && (TelriDor.Web.Config.UserConfigSetting.IifUseGoodsNumber || TelriDor.Web.Config.UserConfigSetting.IfUseValidDate || TelriDor.Web.Config.UserConfigSetting.IfUseProduceDate);

            Context["isusedoubleunit"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_WORKSHOPMATERIALLIST_SEARCH",
                PageTitle = "车间物料库存状况树形表"
            };
        }

        /// <summary>
        /// Callable from the page script; it passes the price type straight to the shared limit
        /// config and returns its string unchanged.
        /// </summary>
        [WebMethod]
        public string ShowCostPrice(int pricetype)
        {
            return TelriDor.Web.ReportModules.Common.ReportCommonSettings.LimitConfig.ShowCostPrice(pricetype);
        }
    }
}
