/*
 * Loads and saves one sale-quantity configuration per session EID, stored as a single row in
 * Sys_VirtualStock_SaleQty_Config. The row holds a list of bill type codes and a date range.
 * Initialize reads the row through get_SaleQtySet and turns it into page flags and default report
 * dates. DoSaveConfig replaces the row with values posted from the client.
 */
using System;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using System.Data.SqlClient;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Tree
{
    public class SaleQtySet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["IsInvoice"] = UserConfigSetting.IsInvoice;
            Context["combill"] = UserConfigSetting.CombinAtionProduct;

            SaleQtySetParams config = get_SaleQtySet();

            // Each flag is a substring search on the stored BillTypes text and is true when the
            // code text appears anywhere in it; with no saved row every flag is false.
            Context["sale"] = config != null && config.BillTypes.IndexOf("11") >= 0;
            Context["saleback"] = config != null && config.BillTypes.IndexOf("45") >= 0;
            Context["salechange"] = config != null && config.BillTypes.IndexOf("160") >= 0;
            Context["retail"] = config != null && config.BillTypes.IndexOf("305") >= 0;
            Context["retailback"] = config != null && config.BillTypes.IndexOf("215") >= 0;
            Context["combinesale"] = config != null && config.BillTypes.IndexOf("12") >= 0;
            Context["combinesaleback"] = config != null && config.BillTypes.IndexOf("46") >= 0;

            // Without a saved row the dates fall back to the month-process date and the current
            // date from settings; otherwise the stored text is parsed and re-emitted as
            // yyyy-MM-dd, so an unparsable stored date throws here.
            Context["ReportSettings_StartDate"] = config == null ? StypeMonthProcSetting.MonthProcDate : DateTime.Parse(config.StartDate).ToString("yyyy-MM-dd");
            Context["ReportSettings_EndDate"] = config == null ? UserConfigSetting.NowDate : DateTime.Parse(config.EndDate).ToString("yyyy-MM-dd");
        }
        [WebMethod]
        public string DoSaveConfig(SaleQtySetParams setparam)
        {
            try
            {
                // Delete-then-insert keeps at most one row per EID; the delete runs first so the
                // insert replaces an existing configuration rather than adding a second one.
                string sql = " delete from Sys_VirtualStock_SaleQty_Config where eid=@eid";
                string sqlinsert = " insert into Sys_VirtualStock_SaleQty_Config (eid,BillTypeList,StartDate,EndDate) values(@eid,@billtypelist,@startdate,@enddate)";
                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var args = new SqlDbParameters();
                    args.Add("@eid", SessionManager.EID);
                    db.Execute(sql, args);
                    args.Add("@eid", SessionManager.EID);
                    args.Add("@billtypelist", setparam.BillTypes);
                    // DateTime.Parse throws on null or unparsable input, so a post without valid
                    // dates fails before the insert, after the delete has already executed.
                    args.Add("@startdate", DateTime.Parse(setparam.StartDate).ToShortDateString());
                    args.Add("@enddate", DateTime.Parse(setparam.EndDate).ToShortDateString());
                    db.Execute(sqlinsert, args);
                }
            }
            catch
            {
                throw;
            }
            return "";
        }

        public SaleQtySetParams get_SaleQtySet()
        {
            var config = new SaleQtySetParams();
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var args = new SqlDbParameters();
                args.Add("@eid", SessionManager.EID);
                string sql = "select billtypelist as BillTypes,startdate,enddate from Sys_VirtualStock_SaleQty_Config where eid=@eid";

                // The BillTypes alias maps the billtypelist column onto the property; the query
                // result replaces the instance created above, and Initialize treats it as possibly
                // null.
                config = db.QueryFirstOrDefault<SaleQtySetParams>(sql, args);
            }
            return config;
        }
    }

    /// <summary>
    /// Carries the configuration as plain strings: BillTypes is the raw code list that Initialize
    /// searches, and both dates are text parsed with DateTime.Parse on read and on save.
    /// </summary>
    public class SaleQtySetParams
    {
        public string BillTypes { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
}
