/*
 * Runs the paged self-made receive cost report through the Web_Query_SelfMadeReceiveCostsList
 * stored procedure. Query sends the page filters and the session operator, and turns the grid's
 * row offset and count into a page number and page size. It reads a row count and eleven totals
 * back through output parameters into sumData. DoSum and AddSummaryItems only serve those stored
 * values, so they reflect the most recent Query call. AddSummaryItems shows the cost totals only
 * when the session EID is 2 or the cost-price limit is set.
 */
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeReceiveCost
{
    [Serializable]
    public class SelfMadeReceiveCostListDataProvider : SpDataProviderBase<SelfMadeReceiveCostListPageParams>
    {
        /// <summary>
        /// This is the fallback parent ID, used whenever the page leaves Parid null or empty. It is
        /// set only in the constructor.
        /// </summary>
        protected string Parid { get; set; }

        public SelfMadeReceiveCostListDataProvider(SelfMadeReceiveCostListPageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            Parid = "00000";
        }

        public override void SetQueryParams(SelfMadeReceiveCostListPageParams argument)
        {
            queryParams = argument;
        }

        protected override System.Data.DataTable Query(int first, int count)
        {
            SqlDbParameters sqlParams = new SqlDbParameters();

            sqlParams.Add("@startDate", queryParams.StartDate);
            sqlParams.Add("@endDate", queryParams.EndDate);
            // A non-empty Parid from the page overrides the constructor fallback.
            sqlParams.Add("@parid", string.IsNullOrEmpty(queryParams.Parid) ? Parid : queryParams.Parid);
            sqlParams.Add("@pid", queryParams.PID);
            sqlParams.Add("@Kid", queryParams.KID);
            sqlParams.Add("@Eid", queryParams.EID);
            sqlParams.Add("@Did", queryParams.DID);
            sqlParams.Add("@Wid", queryParams.WID);
            sqlParams.Add("@Explain", queryParams.Explain);
            sqlParams.Add("@Comment", queryParams.Comment);
            sqlParams.Add("@OperatorID", SessionManager.EID);
            sqlParams.Add("@pcid", queryParams.Pcid);
            sqlParams.Add("@isdraft", queryParams.IsDraft);
            sqlParams.Add("@brandid", queryParams.BrandID);
            sqlParams.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());

            // Forcing count to 1 keeps the division below from failing. With count 0 the page
            // number becomes first + 1, and the page size becomes 1.
            if (count == 0)
            {
                count = 1;
            }
            // The page is 1-based: ceil((first + 1) / count). For example, first 0 with count 20
            // gives ceil(1/20) = 1, and first 20 with count 20 gives ceil(21/20) = 2.
            sqlParams.Add("@intPageNo", Math.Ceiling(((decimal)first + decimal.One) / (decimal)count));
            sqlParams.Add("@intPageSize", count);
            // The output parameters start at 0, and the procedure's values are read back with Get
            // after the call.
            sqlParams.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output, null, null, null);
            sqlParams.Add("@orderqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@planqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@taskqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@receiveqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@materialtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@sharedirectlabour", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@shareaidedproduction", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@sharefatoryburden", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@shareotherfee", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@costtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@instockqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            DataTable dt;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // A command timeout of 120 is passed explicitly for this procedure.
                dt = db.QueryDataTable("Web_Query_SelfMadeReceiveCostsList", sqlParams, commandType: System.Data.CommandType.StoredProcedure, commandTimeout: 120);
            }

            // The totals are cleared on every call and refilled only when rows come back. An empty
            // result therefore leaves sumData empty, and AddSummaryItems then writes zeros.
            sumData.Clear();
            if (dt.Rows.Count > 0)
            {
                // The row count is kept in sumData next to the totals so that DoSum can return it
                // later.
                sumData.Add("RowCount", sqlParams.Get<int>("@intRowCount"));
                sumData.Add("orderqty", sqlParams.Get<decimal>("@orderqty"));
                sumData.Add("planqty", sqlParams.Get<decimal>("@planqty"));
                sumData.Add("taskqty", sqlParams.Get<decimal>("@taskqty"));
                sumData.Add("receiveqty", sqlParams.Get<decimal>("@receiveqty"));
                sumData.Add("materialtotal", sqlParams.Get<decimal>("@materialtotal"));
                sumData.Add("sharedirectlabour", sqlParams.Get<decimal>("@sharedirectlabour"));
                sumData.Add("sharefatoryburden", sqlParams.Get<decimal>("@sharefatoryburden"));
                sumData.Add("shareotherfee", sqlParams.Get<decimal>("@shareotherfee"));
                sumData.Add("shareaidedproduction", sqlParams.Get<decimal>("@shareaidedproduction"));
                sumData.Add("costtotal", sqlParams.Get<decimal>("@costtotal"));
                sumData.Add("instockqty", sqlParams.Get<decimal>("@instockqty"));
            }

            // The item count is set from the output parameter whether or not any rows came back.
            SetItemCount(sqlParams.Get<int>("@intRowCount"));
            return dt;
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // When the last query returned no rows, RowCount is missing, and the default of 0 is
            // used.
            itemCount = sumData.GetValue<int>("RowCount", 0);
            return sumData;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // A non-empty sumData means the last Query returned rows. An empty one falls through
            // to all zeros.
            if (sumData.Count > 0)
            {
                // In this branch the five quantity totals are shown, and the six cost totals are
                // replaced with "****". It applies when the session EID is not 2 and
                // LIMIT_CHECKCOSTPRICE is false.
                if (SessionManager.EID != 2 && !LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    items.Add("orderqty", sumData["orderqty"]);
                    items.Add("planqty", sumData["planqty"]);
                    items.Add("taskqty", sumData["taskqty"]);
                    items.Add("receiveqty", sumData["receiveqty"]);
                    items.Add("instockqty", sumData["instockqty"]);
                    items.Add("materialtotal", "****");
                    items.Add("sharedirectlabour", "****");
                    items.Add("sharefatoryburden", "****");
                    items.Add("shareotherfee", "****");
                    items.Add("shareaidedproduction", "****");
                    items.Add("costtotal", "****");
                }
                else
                {
                    // The session EID is 2 or the cost-price limit is set, so every stored total
                    // is shown as returned by the procedure.
                    items.Add("orderqty", sumData["orderqty"]);
                    items.Add("planqty", sumData["planqty"]);
                    items.Add("taskqty", sumData["taskqty"]);
                    items.Add("receiveqty", sumData["receiveqty"]);
                    items.Add("materialtotal", sumData["materialtotal"]);
                    items.Add("sharedirectlabour", sumData["sharedirectlabour"]);
                    items.Add("sharefatoryburden", sumData["sharefatoryburden"]);
                    items.Add("shareaidedproduction", sumData["shareaidedproduction"]);
                    items.Add("shareotherfee", sumData["shareotherfee"]);
                    items.Add("costtotal", sumData["costtotal"]);
                    items.Add("instockqty", sumData["instockqty"]);
                }
            }
            else
            {
                // Every one of the eleven columns gets 0, so the summary row keeps the same set of
                // entries even when there are no rows.
                items.Add("orderqty", 0);
                items.Add("planqty", 0);
                items.Add("taskqty", 0);
                items.Add("receiveqty", 0);
                items.Add("materialtotal", 0);
                items.Add("sharedirectlabour", 0);
                items.Add("sharefatoryburden", 0);
                items.Add("shareaidedproduction", 0);
                items.Add("shareotherfee", 0);
                items.Add("costtotal", 0);
                items.Add("instockqty", 0);
            }
        }
    }
}
