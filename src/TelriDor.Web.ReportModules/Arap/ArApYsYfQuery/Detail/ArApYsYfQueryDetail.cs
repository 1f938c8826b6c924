/*
 * Serves a report page with detail rows plus a set of totals. The controller formats the date
 * range and registers a YsYfCxListDataSource, which runs Web_QueryYsYfCxDetail when the grid
 * queries it. Separately, it calls Web_QueryYsYfPreTotal once during Initialize and places four
 * totals into the view context. Both queries take their filters from Reponestparamars, and
 * SetQueryParams refreshes the data source's copy before later queries.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Common;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using JalviTec.ORM;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Globalization;


namespace TelriDor.Web.ReportModules.Arap.ArApYsYfQuery.Detail
{
  
    /// <summary>
    /// Parameter object whose constructor presets OperatorId from the session's EID.
    /// </summary>
    [Serializable]
    public class ArApYsYfQueryDetailPageParam : PageBaseParams
    {
        public ArApYsYfQueryDetailPageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string BId { get; set; }
        public int? Option { get; set; }
        public string Eid { get; set; }
        public string Sid { get; set; }
        public string Did { get; set; }
        public string Cid { get; set; }
        public int? Unit { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public bool? IsShowAll { get; set; }
        public int? Includepre { get; set; }
        public int?  DtypeIsVisible { get; set; }
        public int? ShowRedWord { get; set; }
    }
    public class ArApYsYfQueryDetail : ReportBaseController<Reponestparamars>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Formats with the invariant culture, so the string is always yyyy-MM-dd with
            // Gregorian values whatever the server culture is.
            Context["startDate"] = pageParams.startdate.ToString("yyyy-MM-dd",
               DateTimeFormatInfo.InvariantInfo);
            Context["endDate"] = pageParams.enddate.ToString("yyyy-MM-dd",
                  DateTimeFormatInfo.InvariantInfo);
            Context["YsYfCxListDataSource"] = new YsYfCxListDataSource
                (pageParams,false);
            // Runs the totals query once per initialization and reads only the first row. Each
            // cast to decimal needs that row to exist and the column to be present and non-null,
            // otherwise it throws.
            var Pretotal = GetQueryYsYfPreTotal(pageParams);
            Context["ystotal00"] = ((decimal)Pretotal.Rows[0]["ystotal00"]).ToTotalDiaplay();
            Context["yftotal00"] = ((decimal)Pretotal.Rows[0]["yftotal00"]).ToTotalDiaplay();
            Context["nystotal00"] = ((decimal)Pretotal.Rows[0]["nystotal00"]).ToTotalDiaplay();
            Context["nyftotal00"] = ((decimal)Pretotal.Rows[0]["nyftotal00"]).ToTotalDiaplay();
            Context["isExport"] = LimitSetting.LIMIT_YSYF_TOTAL_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_YSYF_TOTAL_PRINT;
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        /// <summary>
        /// Opens its own context from the IoC container and calls Web_QueryYsYfPreTotal with the
        /// session operator, the date range, and sid, bid and eid as they stand. The table is
        /// returned from inside the using block, after which the context is disposed.
        /// </summary>
        public System.Data.DataTable GetQueryYsYfPreTotal
                (Reponestparamars pageParams)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>()
                .Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@OperatorID", SessionManager.EID);
                parameter.Add("@StartDate", pageParams.startdate);
                parameter.Add("@enddate", pageParams.enddate);
                parameter.Add("@sid", pageParams.sid);
                parameter.Add("@bid", pageParams.bid);
                parameter.Add("@eid", pageParams.eid);
                return db.QueryDataTable("Web_QueryYsYfPreTotal",
                  parameter);
            }
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo {
                PageTitle = "预收预付明细表"
            };
        }
    }
    [Serializable]
public class YsYfCxListDataSource : ReportMemoryDataSource<Reponestparamars>
    {
        public YsYfCxListDataSource(Reponestparamars queryParams, bool firstSkipQuery = false)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }
        /// <summary>
        /// Copies the dates and id filters from the client onto the existing queryParams before the
        /// next Query call.
        /// </summary>
        public override void SetQueryParams(Reponestparamars argument)
        {
            queryParams.startdate = argument.startdate;
            queryParams.enddate = argument.enddate;
            queryParams.sid = argument.sid;
            queryParams.bid = argument.bid;
            queryParams.did = argument.did;
            queryParams.eid = argument.eid;
        }
        /// <summary>
        /// Sends sid as stored, and bid, did and eid through AsEmptyIfNull, to
        /// Web_QueryYsYfCxDetail. The context is disposed after the call, while the filled table is
        /// returned.
        /// </summary>
        protected override System.Data.DataTable Query()
        {
            var parameter = new SqlDbParameters();
            parameter.Add("@OperatorId", SessionManager.EID);
            parameter.Add("@StartDate", queryParams.startdate);
            parameter.Add("@EndDate", queryParams.enddate);
            parameter.Add("@sid", queryParams.sid);
            parameter.Add("@bid", queryParams.bid.AsEmptyIfNull());
            parameter.Add("@did", queryParams.did.AsEmptyIfNull());
            parameter.Add("@eid", queryParams.eid.AsEmptyIfNull());
            System.Data.DataTable data = new System.Data.DataTable();
            using (var db=DbContextFactory.Create())
            {               
                data=db.QueryDataTable("Web_QueryYsYfCxDetail",parameter);            
            }
            return data;
        }
        /// <summary>
        /// Registers six amount columns for summing, then lets the base add its own items; the last
        /// flag follows UserConfigSetting.IsUseDefineTextSum.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("ntotalmoney");
            items.Add("totalmoney");
            items.Add("nystotal");
            items.Add("ystotal");
            items.Add("nyftotal");
            items.Add("yftotal");
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }
        /// <summary>
        /// Returns the same title text as the controller's PageTitle.
        /// </summary>
        public override string reportName()
        {
            return "预收预付明细表";
        }
    }
    /// <summary>
    /// Filters for the detail and totals queries. Because sid is an int, it is 0 until set, and the
    /// dates are DateTime.MinValue until set.
    /// </summary>
    [Serializable]
public class Reponestparamars : PageBaseParams
    {
        public int sid { get; set; }
        public DateTime startdate { get; set; }
        public DateTime enddate { get; set; }
        public string bid { get; set; }
        public string eid { get; set; }
        public string did { get; set; }
    }
}
