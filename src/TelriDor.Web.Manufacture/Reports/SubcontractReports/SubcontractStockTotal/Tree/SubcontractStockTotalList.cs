/*
 * Serves the subcontract material summary tree report page. Initialize fills the page Context with
 * a default date range, display switches and permission flags. It also registers a
 * SubcontractStockTotalListDataProvider, built from pageParams, as the grid's data source.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using Galbenia.Web.Script.UI;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractStockTotal.Tree
{
    /// <summary>
    /// 委外物料汇总树形表页面
    /// </summary>
    public class SubcontractStockTotalList : ReportBaseController<SubcontractStockTotalListPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["SearchButton"] = true;
            // The provider gets the same pageParams object, so the query conditions chosen on the
            // page reach its stored-procedure call.
            Context["SubcontractStockTotalDataSource"] = new SubcontractStockTotalListDataProvider(pageParams);
            Context["checkdetails"] = true;
            // Export and print are offered only when the operator holds the matching permission
            // setting.
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTMATERIAL_INVENTORY_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTMATERIAL_INVENTORY_PRINT;
            Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            base.InitConfigId(entity);
            var configId = "LIMIT_WORKSHOPMATERIAL_INVENTORY_SEARCH_LIST";
            // The base call's return value is discarded and the fixed suffix "_0" is appended,
            // giving "LIMIT_WORKSHOPMATERIAL_INVENTORY_SEARCH_LIST_0".
            return string.Format("{0}_0", configId);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SUBCONTRACTGOODSCOSTLIST_SEARCH_LIST",
                PageTitle = "委外物料汇总树形表"
            };
        }
    }
}
