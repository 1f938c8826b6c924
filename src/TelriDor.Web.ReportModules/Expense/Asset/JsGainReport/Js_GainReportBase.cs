/*
 * Serves the current profit-and-loss report. AccountStypeInput is a small page that seeds its
 * template with the user's stype and level 1. Js_GainReportBase resets every filter to a default:
 * the user's stypeid, an empty period and empty dates, the current year, HideZero 0 and level 1.
 * It then creates a data provider with IsFirstSkipQuery set. It fills the displayed start date
 * from the latest month-end row and the end date from the configured current date. The provider
 * runs Web_ProfitandlossReport with its stored filters, which SetQueryParams replaces on each
 * later request.
 */
using Galbenia.Web.Script;
using System;
using System.Data;

using TelriDor.DbConnection;

using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Expense.Asset.JsGainReport
{
    public class AccountStypeInput : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            var stype = new HashObject();
            stype["stypeid"] = UserInfoSetting.StypeID;
            stype["sfullname"] = UserInfoSetting.SFullName;
            stype["level"] = 1;

            this.Context["obj"] = stype;
        }
    }

    public class Js_GainReportBase : ReportBaseController<Js_GainReportBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // sfullname shows pageParams.stypeid when one was sent, else the user's SFullName; it
            // is read before pageParams is reset below.
            this.Context["sfullname"] = string.IsNullOrEmpty(pageParams.stypeid) ? UserInfoSetting.SFullName : pageParams.stypeid.ToString();
            this.Context["Stypeid"] = UserInfoSetting.StypeID;
            this.Context["period"] = "";
            this.Context["year"] = DateTime.Now.Year;
            this.Context["startdate"] = "";
            this.Context["enddate"] = "";
            this.Context["HideZero"] = 0;
            this.Context["itemLevel"] = 1;
            this.Context["showStype"] = UserConfigSetting.IfSType;

            // pageParams is overwritten with defaults, so the provider built next starts from
            // these values whatever the request carried.
            pageParams.stypeid = UserInfoSetting.StypeID;
            pageParams.period = "";
            pageParams.year = DateTime.Now.Year;
            pageParams.startdate = "";
            pageParams.enddate = "";
            pageParams.HideZero = 0;
            pageParams.level = 1;

            // The provider receives empty start and end dates; the dates worked out below go only
            // to the context.
            this.Context["list"] = new Js_GainReportBaseDataProvider(this.pageParams);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var monthEndInfo = GetMonthEndInfo(UserInfoSetting.SID, dbContext);

                // Empty string when there is no month-end row or its StartDate is null; otherwise
                // the date is formatted as yyyy-MM-dd.
                this.Context["startdate"] = monthEndInfo == null
                   ? string.Empty
                   : monthEndInfo["startdate"] == null
                      ? string.Empty
                       : Convert.ToDateTime(monthEndInfo["startdate"]).ToString("yyyy-MM-dd");

            }
            this.Context["enddate"] = UserConfigSetting.NowDate;

            this.Context["LIMIT_PRINT"] = LimitSetting.LIMIT_PROFIT_PRINT;
            this.Context["LIMIT_EXPORT"] = LimitSetting.LIMIT_PROFIT_EXPORT;
        }

        /// <summary>
        /// Selects the Sys_MonthProc row with the highest Period; when StypeIndependentOpen is on,
        /// both the maximum and the row are limited to the given SID.
        /// </summary>
        private IHashObject GetMonthEndInfo(int sid, IDbContext dbContext)
        {
            var ifStypeIndependentOpen = UserConfigSetting.StypeIndependentOpen;
            if (!ifStypeIndependentOpen)
            {
                return dbContext.SelectFirstRow("SELECT top 1 StartDate,period as thisperiod, DATEADD(dd, -1, StartDate) AS pEndDate " +
                           "FROM Sys_MonthProc WHERE Period = ( SELECT MAX(Period) FROM Sys_MonthProc)", null, dbContext.Transaction);
            }
            else
            {
                return dbContext.SelectFirstRow("SELECT top 1 StartDate,period as thisperiod, DATEADD(dd, -1, StartDate) AS pEndDate " +
                       "FROM Sys_MonthProc WHERE Period = ( SELECT MAX(Period) " +
                       "FROM Sys_MonthProc WHERE SID=" + sid + ") AND SID=" + sid ?? "", null, dbContext.Transaction);
            }
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_PROFIT_SEARCH",
                PageTitle = "损益表",
            };
        }
    }

    [Serializable()]
    public class Js_GainReportBaseDataProvider : MemoryDataProviderBase<Js_GainReportBasePageParam>
    {
        /// <summary>
        /// Holds the last query result; it is replaced on every Query call.
        /// </summary>
        private DataTable table = new DataTable();
        /// <summary>
        /// The third base argument is true here and false in the history provider, and
        /// IsFirstSkipQuery is set only in this provider.
        /// </summary>
        public Js_GainReportBaseDataProvider(Js_GainReportBasePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            table = new DataTable();
            IsFirstSkipQuery = true;
        }

        protected override DataTable Query()
        {
            using (var sqlDb = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();
                // A null stypeid or period becomes an empty string before binding. The int filters
                // are bound as stored and are 0 if never set.
                if(queryParams.stypeid == null)
                {
                    queryParams.stypeid = "";
                }
                if (queryParams.period == null)
                {
                    queryParams.period = "";
                }
                parms.Add("@OperatorId", queryParams.OperatorId);
                parms.Add("@Stypeid", queryParams.stypeid);
                parms.Add("@period",queryParams.period );
                parms.Add("@year", queryParams.year);
                parms.Add("@startdate", queryParams.startdate);
                parms.Add("@enddate", queryParams.enddate);
                parms.Add("@HideZero", queryParams.HideZero);
                // The stored level is bound under the procedure's @itemLevel name.
                parms.Add("@itemLevel", queryParams.level);
                table = sqlDb.QueryDataTable("Web_ProfitandlossReport", parms);
                return table;
            }
        }

        private void SetSummary(DataTable dt)
        {

        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
        }

        /// <summary>
        /// Copies every filter from the page's request into the stored parameters before a
        /// requery; the operator always comes from the session user.
        /// </summary>
        public override void SetQueryParams(Js_GainReportBasePageParam argument)
        {
            // OperatorId is reset from the session on every requery rather than taken from the
            // argument.
            this.queryParams.OperatorId = SessionManager.EID;
            this.queryParams.stypeid = argument.stypeid;
            this.queryParams.period = argument.period;
            this.queryParams.year = argument.year;
            this.queryParams.startdate = argument.startdate;
            this.queryParams.enddate = argument.enddate;
            this.queryParams.HideZero = argument.HideZero;
            this.queryParams.level = argument.level;
          
        }
    }

    [Serializable()]
    public class Js_GainReportBasePageParam : PageBaseParams
    {

        /// <summary>
        /// Every new instance takes OperatorId from the current session's EID.
        /// </summary>
        public Js_GainReportBasePageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string stypeid { get; set; }
        public string period { get; set; }
        public int year { get; set; }
        public string startdate { get; set; }
        public string enddate { get; set; }
        public int HideZero { get; set; }
        public int level { get; set; }

    }
}
