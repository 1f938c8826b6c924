/*
 * Controller for the subcontract material summary detail report. Initialize puts into Context a
 * data source built from the page parameters, a month-to-date default range, and display and
 * permission flags, with search and detail checking always enabled. The config id and page id are
 * fixed strings, and GetLoadUrl forwards a bill type to the shared selector service.
 */
using Galbenia.Web.Script.UI;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractStockTotal.Detail
{
    public partial class SubcontractStockTotalDetail : TelriDor.Web.Core.Pages.ReportBaseController<SubcontractStockTotalDetailPageParams>
    {
        #region Load
        public override void Initialize()
        {
            base.Initialize();

            Context["SubcontractStockTotalDetailDataSource"] = new SubcontractStockTotalDetailDataProvider(base.pageParams);
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["SearchButton"] = true;
            Context["checkdetails"] = true;
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTMATERIAL_INVENTORY_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTMATERIAL_INVENTORY_PRINT;
            Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
        }
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // Whatever the base returns is replaced, so the id is always
            // LIMIT_WORKSHOPMATERIAL_INVENTORY_SEARCH_DETAIL_0 regardless of entity.
            string configid = base.InitConfigId(entity);
            configid = "LIMIT_WORKSHOPMATERIAL_INVENTORY_SEARCH_DETAIL";
            return string.Format("{0}_{1}", configid, 0);
        }
        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new TelriDor.Web.Core.Pages.ReportPageInfo
            {
                PageID = "LIMIT_WORKSHOPMATERIAL_INVENTORY_SEARCH_DETAIL",
                PageTitle = "委外物料汇总明细表",
            };
        }
        #endregion


        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
