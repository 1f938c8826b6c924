/*
 * Sets up the subcontract material line report page by attaching its data provider and copying
 * permission and configuration flags into Context for the view. Several flags need both a
 * configuration setting and a permission to be true.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Line
{
    [Galbenia.Web.Script.NeedLogin]
    public class SubcontractMaterialLine :ReportBaseController<SubcontractMaterialLinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["StockStatusTreeDataSource"] = new SubcontractMaterialLineDataProvider(pageParams);
            Context["checkdetails"] = LimitSetting.LIMIT_SUBCONTRACTMATERIALDETAIL_SEARCH;
            Context["checkitemdetails"] = UserConfigSetting.IsFreeItem && LimitSetting.LIMIT_SUBCONTRACTITEMDETAIL_SEARCH;
            Context["isSerialShow"] = UserConfigSetting.SerialNumberFunction && LimitSetting.LIMIT_SERIAL_DEAL_SEARCH;
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTMATERIALLIST_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTMATERIALLIST_PRINT;
            // True for any costing method other than moving weighted average. Under that method it
            // is true only when goods number, valid date or produce date tracking is on, because
            // && binds tighter than ||.
            Context["isshowbitch"] = UserConfigSetting.Costing != (int)TelriDor.Web.Models.CostType.移动加权
            || UserConfigSetting.Costing ==  (int)TelriDor.Web.Models.CostType.移动加权
            && (UserConfigSetting.IifUseGoodsNumber || UserConfigSetting.IfUseValidDate || UserConfigSetting.IfUseProduceDate);
            Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
        }

        public override ReportPageInfo GetPageInfo()
        {
            // Sets only a title, with no PageID.
            return new ReportPageInfo {PageTitle = "委外物料库存状况线性表"};
        }

        
    }
}
