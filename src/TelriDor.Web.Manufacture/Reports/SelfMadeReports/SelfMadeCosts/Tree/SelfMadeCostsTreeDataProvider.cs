/*
 * Fetches one page of the production cost tree from the stored procedure
 * Web_Query_SelfMadeCostsTree. The filters come from the page params and the operator comes from
 * the session. The procedure hands back the total row count and fifteen decimal totals as output
 * parameters. Query caches these in the inherited sumData and reports the item count. DoSum
 * returns whatever the latest Query left there rather than querying again. AddSummaryItems turns
 * that cache into summary items, or into zeros when it is empty.
 */
using Galbenia.Exceptions;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using Newtonsoft.Json;
using System;
using System.Data;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeCosts.Tree
{
    [Serializable]
    public class SelfMadeCostsTreeDataProvider : SpDataProviderBase<SelfMadeCostsTreePageParams>
    {
        /// <summary>
        /// 父ID,结构
        /// </summary>
        protected string Parid { get; set; }
        /// <summary>
        /// Parid defaults to 00000, the parent id used whenever the request gives none.
        /// </summary>
        public SelfMadeCostsTreeDataProvider(SelfMadeCostsTreePageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            Parid = "00000";
        }
        /// <summary>
        /// The incoming argument replaces queryParams wholesale, with no merging or validation.
        /// </summary>
        public override void SetQueryParams(SelfMadeCostsTreePageParams argument)
        {
            queryParams = argument;
        }
        /// <summary>
        /// 执行存储过程
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters inputParamers = new SqlDbParameters();
            inputParamers.Add("@Period", queryParams.Period);
            // A null or empty Parid in the request falls back to the 00000 default.
            inputParamers.Add("@parid", string.IsNullOrEmpty(queryParams.Parid) ? Parid : queryParams.Parid);
            inputParamers.Add("@pid", queryParams.PID);
            // The operator id is always taken from the session, never from the request.
            inputParamers.Add("@OperatorID", SessionManager.EID);
            inputParamers.Add("@sid", queryParams.SID);
            inputParamers.Add("@wid", queryParams.WID);
            inputParamers.Add("@pcid", queryParams.Pcid);
            inputParamers.Add("@brandid", queryParams.BrandID);
            inputParamers.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());

            // A requested page size of 0 is treated as 1, which keeps the page-number division
            // below from dividing by zero.
            if (count == 0)
            {
                count = 1;
            }

            // Turns the zero-based row offset into a one-based page number. With count 20, first 0
            // gives ceil(1/20)=1 and first 20 gives ceil(21/20)=2. An unaligned first of 25 gives
            // ceil(26/20)=2, the page that contains it. The decimal cast stops integer division
            // from truncating before Ceiling runs.
            inputParamers.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));
            inputParamers.Add("@intPageSize", count);
            // The procedure fills this output with the total matching row count, not the size of
            // this page.
            inputParamers.Add("@intRowCount", 0, System.Data.DbType.Int32, ParameterDirection.Output);
            // This and the next fourteen decimal outputs start at 0 and carry the report totals
            // back alongside the page rows. Their names must match the keys read back below.
            inputParamers.Add("@iniqty", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@initotal", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@reworkqty", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@reworktotal", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@materialtotal", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@manualtotal", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@selfmadetotal", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@manufee", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@otherfee", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@currenttotal", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@total", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@receiveqty", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@receivetotal", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@endqty", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inputParamers.Add("@endtotal", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            DataTable results;
            using (var dbContext = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                results = dbContext.QueryDataTable("Web_Query_SelfMadeCostsTree", inputParamers, commandTimeout: 120);
            }
            // The cache is cleared on every query so a previous call's totals never linger. If
            // this page has no rows it stays empty, and DoSum and AddSummaryItems then fall back
            // to 0.
            sumData.Clear();
            if (results.Rows.Count > 0)
            {
                sumData.Add("RowCount", inputParamers.Get<int>("@intRowCount"));
                sumData.Add("iniqty", inputParamers.Get<decimal>("@iniqty"));
                sumData.Add("initotal", inputParamers.Get<decimal>("@initotal"));
                sumData.Add("reworkqty", inputParamers.Get<decimal>("@reworkqty"));
                sumData.Add("reworktotal", inputParamers.Get<decimal>("@reworktotal"));
                sumData.Add("materialtotal", inputParamers.Get<decimal>("@materialtotal"));
                sumData.Add("manualtotal", inputParamers.Get<decimal>("@manualtotal"));
                sumData.Add("selfmadetotal", inputParamers.Get<decimal>("@selfmadetotal"));
                sumData.Add("manufee", inputParamers.Get<decimal>("@manufee"));
                sumData.Add("otherfee", inputParamers.Get<decimal>("@otherfee"));
                sumData.Add("currenttotal", inputParamers.Get<decimal>("@currenttotal"));
                sumData.Add("total", inputParamers.Get<decimal>("@total"));
                sumData.Add("receiveqty", inputParamers.Get<decimal>("@receiveqty"));
                sumData.Add("receivetotal", inputParamers.Get<decimal>("@receivetotal"));
                sumData.Add("endqty", inputParamers.Get<decimal>("@endqty"));
                sumData.Add("endtotal", inputParamers.Get<decimal>("@endtotal"));
            }
            // The item count is set even when no rows came back, using whatever the procedure
            // wrote to @intRowCount.
            SetItemCount(inputParamers.Get<int>("@intRowCount"));

            return results;
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // RowCount is absent when the last query returned no rows, so the item count defaults
            // to 0.
            itemCount = sumData.GetValue<int>("RowCount", 0);
            return sumData;
        }
        /// <summary>
        /// This works on the sumData argument passed in, which shadows the field of the same name.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                // Each key copied here must have been stored by Query under the same name, or the
                // indexer lookup fails.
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
                return;
            }
            // With no totals, every summary column is still added as 0, so the summary row keeps
            // all fifteen fields.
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
            return;
        }
    }
}
