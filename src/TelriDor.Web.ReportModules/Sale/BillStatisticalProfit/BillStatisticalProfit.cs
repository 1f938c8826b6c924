/*
 * Backs a whole-bill sales gross profit report page. The constructor loads the grid's visible
 * columns for the session user. Initialize then fills Context with the button permission limits, a
 * default date range, grid display flags, the data provider and the optional currency list.
 * GetPageInfo supplies the page ID and title, and GetLoadUrl lets the client ask for a bill's load
 * URL.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor.Web;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.ReportModules.Sale.BillStatisticalProfit
{
    public class BillStatisticalProfit : ReportBaseController<BillStatisticalProfitPageParams>, IGridConfigColumns
    {
        /// <summary>
        /// Visible grid columns come from the per-user rights for the "saleOrder" grid.
        /// </summary>
        public BillStatisticalProfit() 
        {
            IPublicAppService publicAppService = this.Resolve<IPublicAppService>();
            DtColumns = publicAppService.GetReportGridVisibleControlRight("saleOrder", SessionManager.EID);
        }
        public override void Initialize()
        {
            base.Initialize();
            // The search, print and export entries each hold the permission limit for that button.
            Context["SearchButton"] = LimitSetting.LIMIT_SALESGROSSPROFITSTATISTICS_SEARCH;
            Context["PrintButton"] = LimitSetting.LIMIT_SALESGROSSPROFITSTATISTICS_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_SALESGROSSPROFITSTATISTICS_EXPORT;
            // The default range runs from the first day of the month to today.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            // Grid types 2 and 4 show discount columns, and types 1 and 4 show tax columns.
            Context["discountgridtype"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["taxgridtype"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["isthirdpay"] = UserConfigSetting.UsedThirdPartyPay;
            Context["showStype"] = UserConfigSetting.IfSType;
            // The provider gets this controller's pageParams object, so it queries with whatever
            // filters those params hold.
            Context["DataSouce"] = new BillStatisticalProfitDataProvider(pageParams);
            // The currency filter is offered only when foreign currency is enabled; otherwise the
            // list is null.
            if (UserConfigSetting.IsForeignCurrency)
            {
                Context["IsVisibleCID"] = true;
                Context["CurrencyList"] = GetAC_CURRENCY();
            }
            else
            { 
                Context["IsVisibleCID"] = false;
                Context["CurrencyList"] = null;
            }
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SALESGROSSPROFITSTATISTICS_SEARCH",
                PageTitle = "整单销售毛利统计"
            };
        }

        /// <summary>
        /// Client script calls this to resolve the load URL for a bill type; the selector service
        /// builds the result.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        private IHashObjectList GetAC_CURRENCY()
        {
            // The connection is disposed on return, and the selected list is returned.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // This reads non-deleted currencies, newest sysrow first, and aliases fullname to
                // cfullname so the rows share keys with the entry inserted below.
                var cidlist = db.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency WHERE Deleted = 0 order by sysrow desc");
                // A "所有币种" entry with cid 0 is placed first to mean no currency filter; it has no
                // rate.
                cidlist.Insert(0, new HashObject() { { "cid", 0 }, { "cfullname", "所有币种" } });
                return cidlist;
            }
        }
    }
}
