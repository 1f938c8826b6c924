/*
 * Serves a virtual stock status report page. Initialize puts a data provider built from the page
 * parameters into Context, along with several permission and configuration flags. The constructor
 * loads the grid columns visible to the current session. ExportExcel turns the full result of a
 * registered provider, with its totals, into an Excel export.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common;


namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Line
{
    public class VirtualStockStatusLine : ReportBaseController<VirtualStockStatusLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["VirtualStockStausLineDataSource"] = new VirtualStockStatusLineDataProvider(pageParams);
            Context["IsVisibleDetailVirtualStock"] = LimitSetting.LIMIT_STOCK_VIRTUALINVENTORYSCHEDULE_SEARCH;//虚拟库存状况表体中“查询虚拟库存表”的控制
            Context["isExport"] = LimitSetting.LIMIT_VIRTUALSTOCKSTATUS_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_VIRTUALSTOCKSTATUS_PRINT;
            Context["isshowdetail"] = LimitSetting.LIMIT_VIRTUALSTOCKSTATUS_DETAIL_SEARCH;
            Context["IsDoubleUnit"] = UserConfigSetting.DoubleUnit;
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "虚拟库存状况线性表"
            };
        }

        public IPublicAppService PublicAppService { get; }
        public VirtualStockStatusLine()
        {
            this.PublicAppService = Resolve<IPublicAppService>();
            // Column visibility is fetched once per instance, keyed by the fixed report name
            // "stockStatus" and the session's EID.
            DtColumns = this.PublicAppService.GetReportGridVisibleControlRight("stockStatus", SessionManager.EID);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public string ExportExcel(List<ColumnsInfo> CunInfo, string titleName, string pageId)
        {
            // Without export permission the call returns an empty string instead of an export
            // result, so callers must treat empty as refused.
            if (!LimitSetting.LIMIT_VIRTUALSTOCKSTATUS_EXPORT)
            {
                return string.Empty;
            }
            var PagerDataSource = GetPagerDataSource(pageId) as VirtualStockStatusLineDataProvider;
            // Start 0 and count 999999999 request the whole result in one page instead of the
            // on-screen page size.
            DataTable dt = (PagerDataSource as Galbenia.Web.Script.SpPagerDataSourceBase).GetDataTable(0, 999999999);
            SummaryItemCollection SummaryItems = new SummaryItemCollection();
            (PagerDataSource as Galbenia.Web.Script.IPagerDataSummary).AddSummaryItems(SummaryItems);
            var host = Request.Url.Authority; //获取HOST
            host = Request.Url.Scheme + "://" + host;
            return new ExcelHelper().Export(dt, CunInfo, titleName, host, SummaryItems);
        }
    }
}
