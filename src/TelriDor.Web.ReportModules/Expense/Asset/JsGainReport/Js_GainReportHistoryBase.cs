/*
 * Serves the historical profit-and-loss report. Unlike the current report, Initialize resets
 * nothing: period, year, dates, HideZero and itemLevel from the request go to both the template
 * context and the data provider. The provider calls the same Web_ProfitandlossReport procedure and
 * binds these filters as they are. Before each requery, SetQueryParams copies the new request's
 * filters in and takes the operator from the session.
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
    public class Js_GainReportHistoryBase : ReportBaseController<Js_GainReportHistoryBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Shows pageParams.stypeid when one was sent, else the user's SFullName.
            this.Context["sfullname"] = string.IsNullOrEmpty(pageParams.stypeid) ? UserInfoSetting.SFullName : pageParams.stypeid.ToString();
            this.Context["Stypeid"] = UserInfoSetting.StypeID;
            this.Context["period"] = pageParams.period;
            this.Context["year"] = pageParams.year;
            this.Context["startdate"] = pageParams.startdate;
            this.Context["enddate"] = pageParams.enddate;
            this.Context["HideZero"] = pageParams.HideZero;
            this.Context["itemLevel"] = pageParams.itemLevel;
            this.Context["showStype"] = UserConfigSetting.IfSType;
            // The month label is the period with the month character appended; for example period
            // "3" gives "3月", and a null period gives only "月".
            this.Context["monthNo"] = pageParams.period + "月";
            
            this.Context["list"] = new Js_GainReportHistoryBaseDataProvider(this.pageParams);

            this.Context["LIMIT_PRINT"] = LimitSetting.LIMIT_PROFIT_PRINT;
            this.Context["LIMIT_EXPORT"] = LimitSetting.LIMIT_PROFIT_EXPORT;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "历史损益表",
            };
        }
    }

    [Serializable()]
    public class Js_GainReportHistoryBaseDataProvider : MemoryDataProviderBase<Js_GainReportHistoryBasePageParam>
    {
        private DataTable table = new DataTable();
        /// <summary>
        /// The third base argument is false here, and IsFirstSkipQuery is not set, unlike the
        /// current-report provider.
        /// </summary>
        public Js_GainReportHistoryBaseDataProvider(Js_GainReportHistoryBasePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            table = new DataTable();
        }

        protected override DataTable Query()
        {
            using (var sqlDb = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();
                // Unlike the current-report provider, a null stypeid or period is bound as is,
                // without being replaced by an empty string.
                parms.Add("@OperatorId", queryParams.OperatorId);
                parms.Add("@Stypeid", queryParams.stypeid);
                parms.Add("@period", queryParams.period);
                parms.Add("@year", queryParams.year);
                parms.Add("@startdate", queryParams.startdate);
                parms.Add("@enddate", queryParams.enddate);
                parms.Add("@HideZero", queryParams.HideZero);
                // The level filter is stored as itemLevel here and bound directly under
                // @itemLevel.
                parms.Add("@itemLevel", queryParams.itemLevel);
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
        /// Copies every filter from the page's request before a requery; the operator is the session user.
        /// </summary>
        public override void SetQueryParams(Js_GainReportHistoryBasePageParam argument)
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
            this.queryParams.itemLevel = argument.itemLevel;
        }
    }

    [Serializable()]
    public class Js_GainReportHistoryBasePageParam : PageBaseParams
    {

        /// <summary>
        /// Every new instance takes OperatorId from the current session's EID.
        /// </summary>
        public Js_GainReportHistoryBasePageParam()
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
        public int itemLevel { get; set; }
        /// <summary>
        /// sfullname is carried on the parameters but is neither bound by Query nor copied by
        /// SetQueryParams.
        /// </summary>
        public string sfullname { get; set; }

    }
}
