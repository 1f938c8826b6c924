/*
 * Serves one page of the self-made cost line report from the Web_Query_SelfMadeCostsLine stored
 * procedure. The procedure returns the page rows as a table and the report totals through output
 * parameters. Query builds the filter and paging inputs from SelfMadeCostsLinePageParams, copies
 * the outputs into sumData after the call and records the total row count. DoSum hands sumData
 * back, and AddSummaryItems maps it onto footer columns, filling in zeros when there is no data.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.Core;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeCosts.Line
{
    [Serializable]
    public class SelfMadeCostsLineDataProvider : SpDataProviderBase<SelfMadeCostsLinePageParams>
    {
        protected string Parid{get;set;}
        public SelfMadeCostsLineDataProvider(SelfMadeCostsLinePageParams param) 
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            // "00000" is sent as @parid whenever queryParams.Parid is null or empty.
            this.Parid = "00000";
            this.IsFirstSkipQuery = false;
        }
        public override void SetQueryParams(SelfMadeCostsLinePageParams argument)
        {

            this.queryParams = argument;
        }
        /// <summary>
        /// first is a zero-based row offset and count is the page size. For example, first 0 and
        /// count 50 give intPageNo ceil(1/50) = 1, and first 50 gives ceil(51/50) = 2.
        /// </summary>
        protected override DataTable Query(int first, int count)
        { 
            var dbp = new SqlDbParameters()
                .Add("@Period", queryParams.Period)
                .Add("@parid", (string.IsNullOrEmpty(queryParams.Parid) ? Parid : queryParams.Parid))
                .Add("@pid", queryParams.PID)
                .Add("@OperatorID", SessionManager.EID)
                .Add("@sid", queryParams.SID)
                .Add("@wid", queryParams.WID)
                .Add("@pcid", queryParams.Pcid)
                .Add("@brandid", queryParams.BrandID)
                .Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull())
                ;
      
            // A page size of zero becomes 1, which avoids a divide by zero and makes each row its
            // own page.
            if(count== 0)
                count = 1 ;
            dbp.Add("@intPageNo", Math.Ceiling((decimal)(first+1)/(decimal)count));
            dbp.Add("@intPageSize", count);
            // These output parameters carry the row count and fifteen decimal totals with
            // precision 28 and scale 8. The procedure fills them, and Query reads them back from
            // dbp after the using block closes.
            dbp.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            dbp.Add("@iniqty", 0, DbType.Decimal, ParameterDirection.Output,scale: 8, precision: 28);
            dbp.Add("@initotal", 0, DbType.Decimal, ParameterDirection.Output,scale: 8, precision: 28);
            dbp.Add("@reworkqty", 0, DbType.Decimal, ParameterDirection.Output, scale: 8, precision: 28);
            dbp.Add("@reworktotal", 0, DbType.Decimal, ParameterDirection.Output, scale: 8, precision: 28);
            dbp.Add("@materialtotal", 0, DbType.Decimal, ParameterDirection.Output, scale: 8, precision: 28);
            dbp.Add("@manualtotal", 0, DbType.Decimal, ParameterDirection.Output, scale: 8, precision: 28);
            dbp.Add("@selfmadetotal", 0, DbType.Decimal, ParameterDirection.Output, scale: 8, precision: 28);
            dbp.Add("@manufee", 0, DbType.Decimal, ParameterDirection.Output, scale: 8, precision: 28);
            dbp.Add("@otherfee", 0, DbType.Decimal, ParameterDirection.Output, scale: 8, precision: 28);
            dbp.Add("@currenttotal", 0, DbType.Decimal, ParameterDirection.Output, scale: 8, precision: 28);
            dbp.Add("@total", 0, DbType.Decimal, ParameterDirection.Output, scale: 8, precision: 28);
            dbp.Add("@receiveqty", 0, DbType.Decimal, ParameterDirection.Output, scale: 8, precision: 28);
            dbp.Add("@receivetotal", 0, DbType.Decimal, ParameterDirection.Output, scale: 8, precision: 28);
            dbp.Add("@endqty", 0, DbType.Decimal, ParameterDirection.Output, scale: 8, precision: 28);
            dbp.Add("@endtotal", 0, DbType.Decimal, ParameterDirection.Output, scale: 8, precision: 28);

            DataTable dt;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Runs the query as a stored procedure, also passing 120.
                dt = db.QueryDataTable("Web_Query_SelfMadeCostsLine", dbp,null,120, CommandType.StoredProcedure);
            }
            // Cleared on every call. Totals are copied only when the page has rows, so an empty
            // page leaves sumData empty and DoSum reports 0.
            this.sumData.Clear();
            if (dt.Rows.Count > 0)
            {              
                // RowCount is stored in sumData because DoSum reads the item count from this
                // entry.
                this.sumData.Add("RowCount", dbp.Get<int>("@intRowCount"));
                this.sumData.Add("iniqty", dbp.Get<decimal>("@iniqty"));
                this.sumData.Add("initotal", dbp.Get<decimal>("@initotal"));
                this.sumData.Add("reworkqty", dbp.Get<decimal>("@reworkqty"));
                this.sumData.Add("reworktotal", dbp.Get<decimal>("@reworktotal"));
                this.sumData.Add("materialtotal", dbp.Get<decimal>("@materialtotal"));
                this.sumData.Add("manualtotal", dbp.Get<decimal>("@manualtotal"));
                this.sumData.Add("selfmadetotal", dbp.Get<decimal>("@selfmadetotal"));
                this.sumData.Add("manufee", dbp.Get<decimal>("@manufee"));
                this.sumData.Add("otherfee", dbp.Get<decimal>("@otherfee"));
                this.sumData.Add("currenttotal", dbp.Get<decimal>("@currenttotal"));
                this.sumData.Add("total", dbp.Get<decimal>("@total"));
                this.sumData.Add("receiveqty", dbp.Get<decimal>("@receiveqty"));
                this.sumData.Add("receivetotal", dbp.Get<decimal>("@receivetotal"));
                this.sumData.Add("endqty", dbp.Get<decimal>("@endqty"));
                this.sumData.Add("endtotal", dbp.Get<decimal>("@endtotal"));

            }
            // The item count is set from the output parameter even when no rows came back.
            SetItemCount(dbp.Get<int>("@intRowCount"));
            return dt;
        }
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = this.sumData.GetValue<int>("RowCount", 0);
            return this.sumData;
        }
        /// <summary>
        /// When totals are present, each key maps straight to the column of the same name. When
        /// there are none, every column gets 0, so the footer still shows values.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("iniqty", sumData["iniqty"]);
                items.Add("initotal", sumData["initotal"]);
                items.Add("reworkqty", sumData["reworkqty"]);
                items.Add("reworktotal", sumData["reworktotal"]);
                items.Add("materialtotal", sumData["materialtotal"]);
                items.Add("manualtotal", sumData["manualtotal"]);
                items.Add("selfmadetotal", sumData["selfmadetotal"]);
                items.Add("manufee", sumData["manufee"]);
                items.Add("otherfee", sumData["otherfee"]);
                items.Add("currenttotal", sumData["currenttotal"]);
                items.Add("total", sumData["total"]);
                items.Add("receiveqty", sumData["receiveqty"]);
                items.Add("receivetotal", sumData["receivetotal"]);
                items.Add("endqty", sumData["endqty"]);
                items.Add("endtotal", sumData["endtotal"]);
            }
            else
            {
                items.Add("iniqty", 0);
                items.Add("initotal", 0);
                items.Add("reworkqty", 0);
                items.Add("reworktotal", 0);
                items.Add("materialtotal", 0);
                items.Add("manualtotal", 0);
                items.Add("selfmadetotal", 0);
                items.Add("manufee", 0);
                items.Add("otherfee", 0);
                items.Add("currenttotal", 0);
                items.Add("total", 0);
                items.Add("receiveqty", 0);
                items.Add("receivetotal", 0);
                items.Add("endqty", 0);
                items.Add("endtotal", 0);
            }
        }
    }
    /// <summary>
    /// Holds the filter values sent to the procedure. Each string id defaults to an empty string,
    /// while Parid has no default and falls back to the provider's "00000". The FullName and Name
    /// properties are never sent to the procedure.
    /// </summary>
    [Serializable]
    public class SelfMadeCostsLinePageParams : PageBaseParams
    {
        public int Period { get; set; }
        public string Parid { get; set; }
        public string SID { get; set; } = "";
        public string SFullName { get; set; } = "";
        public string PID { get; set; } = "";
        public string PFullName { get; set; } = "";
        public string WID { get; set; } = "";
        public string WFullName { get; set; } = "";
        public string Pcid { get; set; } = "";
        public string PCFullName { get; set; } = "";
        public string BrandID { get; set; } = "";
        public string BrandName { get; set; } = "";
    }
}
