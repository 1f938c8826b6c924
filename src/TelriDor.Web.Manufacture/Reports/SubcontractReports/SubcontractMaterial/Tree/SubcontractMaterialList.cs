/*
 * Sets up the subcontract material stock status tree report page. Initialize gives the view a
 * SubcontractMaterialListDataProvider, built from the page parameters, under
 * StockStatusTreeDataSource, along with permission and configuration flags. GetPageInfo supplies
 * the permission ID and the title the page runs under.
 */
using TelriDor;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web;
using TelriDor.Web.Config;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Tree
{
    [NeedLogin]
    public class SubcontractMaterialList : ReportBaseController<SubcontractMaterialListPageParams>
    {
        /// <summary>
        /// 初始化方法
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.Context["StockStatusTreeDataSource"] = new SubcontractMaterialListDataProvider(this.pageParams);
            this.Context["checkdetails"] = LimitSetting.LIMIT_SUBCONTRACTMATERIALDETAIL_SEARCH;
            // Item detail lookup needs both the free-item option and its own search permission.
            this.Context["checkitemdetails"] = UserConfigSetting.IsFreeItem && LimitSetting.LIMIT_SUBCONTRACTITEMDETAIL_SEARCH;
            this.Context["isSerialShow"] = UserConfigSetting.SerialNumberFunction && LimitSetting.LIMIT_SERIAL_DEAL_SEARCH; //开启启序列号且有查看进销存序列号流水权限
            this.Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTMATERIALLIST_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTMATERIALLIST_PRINT;
            // Batch columns are shown whenever Costing is nonzero. With Costing at 0 they still
            // appear if goods number, valid date or produce date is in use; for example, Costing 0
            // with only IfUseValidDate on gives true.
            this.Context["isshowbitch"] = UserConfigSetting.Costing != 0 || (UserConfigSetting.Costing == 0 && (UserConfigSetting.IifUseGoodsNumber || UserConfigSetting.IfUseValidDate || UserConfigSetting.IfUseProduceDate)) ? true : false;
            this.Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SUBCONTRACTMATERIALLIST_SEARCH",
                PageTitle = "委外物料库存状况树形表"
            };
        }
    }
}
