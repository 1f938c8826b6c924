/*
 * Sets up a sale report page that counts preference amounts. Initialize fills the page context
 * with the option list, a SalePreferStatDataProvider built from pageParams, a default date range
 * from the month's first day to today, and the print and export limit codes. The constructor
 * resolves IPublicAppService and loads the visible grid columns.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Logger;
using TelriDor.Web.BillPublicService.Common;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Versions;

namespace TelriDor.Web.ReportModules.Sale.SalePreferStat
{
    public class SalePreferStat : ReportBaseController<SalePreferStatPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The option list is a comma-separated string of "value=label" pairs. Options 0, 2 and
            // 3 are always offered, and option 1 is added only when UserConfigSetting.IfSType is
            // true.
            Context["listitems"] = TelriDor.Web.Config.UserConfigSetting.IfSType == true ? "0=按部门统计,1=按分支机构统计,2=按职员统计,3=按往来单位统计" : "0=按部门统计,2=按职员统计,3=按往来单位统计";
            Context["SalePreferStatDataSource"] = new SalePreferStatDataProvider(pageParams);
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["LIMIT_SALE_PREFERENCEMONEY_SUM_PRINT"] = LimitSetting.LIMIT_SALE_PREFERENCEMONEY_SUM_PRINT;
            Context["LIMIT_SALE_PREFERENCEMONEY_SUM_EXPORT"] = LimitSetting.LIMIT_SALE_PREFERENCEMONEY_SUM_EXPORT;
        }
        public IPublicAppService PublicAppService { get; }
        public SalePreferStat()
        {
            PublicAppService = Resolve<IPublicAppService>();
            // Column visibility is looked up under the "saleReport" key for the current session's
            // EID and kept in DtColumns.
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("saleReport", SessionManager.EID);
        }


        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageID = "LIMIT_SALEPREFER_STAT_QUERY", PageTitle = "销售抹零统计查询" };
        }
    }
}
