/*
 * Sets up the workshop material stock line report page. After base initialization it puts a data
 * provider into the page context. It also adds the path display option and flags that combine user
 * configuration with permission limits, which decide the serial, detail, batch, double-unit,
 * export and print features. A client-callable method passes cost-price display checks on to the
 * shared report settings.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.BasicConfigModules.Common;
using TelriDor.Web.Config;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.Line
{
    /// <summary>
    /// 自制件车间物料库存状况线性表
    /// </summary>
    
    public class WorkShopMaterialLine : ReportBaseController<WorkShopMaterialLinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["WorkShopMateriaLineDataSource"] = new WorkShopMaterialLineDataProvider(pageParams);
            Context["DisplayPath"] = pageParams.DisplayPath;

            // Serial features need both the user's serial-number setting and the serial search
            // permission.
            Context["isSerialShow"] = Config.UserConfigSetting.SerialNumberFunction && LimitSetting.LIMIT_SERIAL_DEAL_SEARCH;

            Context["checkdetails"] = LimitSetting.LIMIT_WORKSHOPMATERIALDETAIL_SEARCH;
            // Free-item details need both the free-item setting and their own search permission.
            Context["checkitemdetails"] =  Config.UserConfigSetting.IsFreeItem && LimitSetting.LIMIT_WORKSHOPITEMDETAIL_SEARCH;

            Context["isExport"] = Config.LimitSetting.LIMIT_WORKSHOPMATERIALLIST_EXPORT;
            Context["isPrint"] = Config.LimitSetting.LIMIT_WORKSHOPMATERIALLIST_PRINT;

            // True whenever Costing is non-zero. When Costing is 0, it is true only if batch
            // number, valid date or produce date tracking is on.
            Context["isshowbitch"] = Config.UserConfigSetting.Costing!=0  || (Config.UserConfigSetting.Costing == 0 && ( UserConfigSetting.IifUseGoodsNumber || UserConfigSetting.IfUseValidDate || UserConfigSetting.IfUseProduceDate));
            Context["isusedoubleunit"] = Config.UserConfigSetting.DoubleUnit;

        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_WORKSHOPMATERIALDETAIL_SEARCH",
                PageTitle = "车间物料库存状况线性表"
            };
        }


        /// <summary>
        /// Marked as a WebMethod so page script can call it. It returns the shared limit config's
        /// string for the given price type unchanged.
        /// </summary>
        [WebMethod]
        public string ShowCostPrice(int pricetype)
        {
            return TelriDor.Web.ReportModules.Common.ReportCommonSettings.LimitConfig.ShowCostPrice(pricetype);
        }
    }
}
