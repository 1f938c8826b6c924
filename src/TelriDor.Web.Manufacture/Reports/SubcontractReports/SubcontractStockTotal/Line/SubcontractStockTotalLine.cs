/*
 * Controller for the subcontract material summary line report. Like the detail page, it puts into
 * Context a data source built from the page parameters, a month-to-date default range, and display
 * and export or print permission flags. Its config id is fixed at
 * LIMIT_WORKSHOPMATERIAL_INVENTORY_SEARCH_DETAIL_LINE_0 whatever base.InitConfigId returns, and
 * its page id is that key without the suffix.
 */
using Galbenia.Web.Script.UI;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractStockTotal.Line
{
    public partial class SubcontractStockTotalLine : TelriDor.Web.Core.Pages.ReportBaseController<SubcontractStockTotalLinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["SubcontractStockTotalLineDataSource"] = new SubcontractStockTotalLineDataProvider(base.pageParams);
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["showStype"] = UserConfigSetting.IfSType;
            // Search and detail checking are always on; only export and print follow permission
            // settings.
            Context["SearchButton"] = true;
            Context["checkdetails"] = true;
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTMATERIAL_INVENTORY_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTMATERIAL_INVENTORY_PRINT;
            Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string configid = base.InitConfigId(entity);
            configid = "LIMIT_WORKSHOPMATERIAL_INVENTORY_SEARCH_DETAIL_LINE";
            return string.Format("{0}_{1}", configid, 0);
        }
        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new TelriDor.Web.Core.Pages.ReportPageInfo
            {
                PageID = "LIMIT_WORKSHOPMATERIAL_INVENTORY_SEARCH_DETAIL_LINE",
                PageTitle = "委外物料汇总线性表",
            };
        }
    }
}
