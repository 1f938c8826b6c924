/*
 * Supplies the rows and totals for the linear finished-goods cost report. Query sends the filter
 * values, paging inputs and a set of output parameters to the Web_Query_SelfMadeReceiveCostsLine
 * procedure. It gets back a single table of rows. The total row count and the quantity and cost
 * sums come back through the output parameters rather than a second result set. Query copies them
 * into sumData. DoSum and AddSummaryItems then read that sumData, so they depend on Query having
 * run first.
 */
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeReceiveCost
{
    using System;
    using TelriDor.Web.Core.DataProviderQuery;
    using TelriDor.Web.FrameWorks;
    using Galbenia.Web.Script;
    using System.Data;
    using DbType = System.Data.DbType;
    using TelriDor.DbConnection;
    using TelriDor;
    using Math = System.Math;
    using JalviTec.ORM;
    using TelriDor.Web.Config;

    [Serializable]
    public class SelfMadeReceiveCostLineDataProvider : SpDataProviderBase<SelfMadeReceiveCostLinePageParams>
    {
        /// <summary>
        /// Fallback parent ID, set to "00000" in the constructor. It is used when the page params
        /// carry no Parid of their own.
        /// </summary>
        protected string Parid { get; set; }

        public SelfMadeReceiveCostLineDataProvider(SelfMadeReceiveCostLinePageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            Parid = "00000";
            IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(SelfMadeReceiveCostLinePageParams argument)
        {
            queryParams = argument;
        }

        protected override System.Data.DataTable Query(int first, int count)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@startDate", queryParams.StartDate);
            parameters.Add("@endDate", queryParams.EndDate);
            // A null or empty Parid in the params is replaced by the fallback, so the procedure
            // always receives a non-empty parent ID.
            parameters.Add("@parid", (string.IsNullOrEmpty(queryParams.Parid) ? Parid : queryParams.Parid));
            parameters.Add("@pid", queryParams.PID);
            parameters.Add("@Kid", queryParams.KID);
            parameters.Add("@Wid", queryParams.WID);
            parameters.Add("@Eid", queryParams.EID);
            parameters.Add("@Did", queryParams.DID);
            parameters.Add("@Explain", queryParams.Explain);
            parameters.Add("@Comment", queryParams.Comment);
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@pcid", queryParams.Pcid);
            parameters.Add("@isdraft", queryParams.IsDraft);
            parameters.Add("@brandid", queryParams.BrandID);
            parameters.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            //分页
            if (count == 0)
            {
                // A zero page size is raised to 1 before the page number is computed, which avoids
                // dividing by zero. With count=1 the page number is just first+1, e.g. first=9
                // gives page 10.
                count = 1;
            }
            parameters.Add("@intPageNo", Math.Ceiling((first + 1) / (decimal)count));
            parameters.Add("@intPageSize", count);
            // Each output parameter starts at 0 and is filled by the procedure. The decimal totals
            // are declared with precision 28 and scale 8 so the sums are not rounded on the way
            // back.
            parameters.Add("@intRowCount", 0, DbType.Int32, 
                ParameterDirection.Output, null, null, null);
            parameters.Add("@orderqty", 0, DbType.Decimal,
                ParameterDirection.Output, null, 28, 8);
            parameters.Add("@planqty", 0, DbType.Decimal,
                ParameterDirection.Output, null, 28, 8);
            parameters.Add("@taskqty", 0, DbType.Decimal,
                ParameterDirection.Output, null, 28, 8);
            parameters.Add("@receiveqty", 0, DbType.Decimal,
                ParameterDirection.Output, null, 28, 8);
            parameters.Add("@materialtotal", 0, DbType.Decimal,
                ParameterDirection.Output, null, 28, 8);
            parameters.Add("@sharedirectlabour", 0, DbType.Decimal,
                ParameterDirection.Output, null, 28, 8);
            parameters.Add("@shareaidedproduction", 0, DbType.Decimal,
                ParameterDirection.Output, null, 28, 8);
            parameters.Add("@sharefatoryburden", 0, DbType.Decimal,
                ParameterDirection.Output, null, 28, 8);
            parameters.Add("@shareotherfee", 0, DbType.Decimal,
                ParameterDirection.Output, null, 28, 8);
            parameters.Add("@costtotal", 0, DbType.Decimal,
                ParameterDirection.Output, null, 28, 8);
            parameters.Add("@instockqty", 0, DbType.Decimal,
                ParameterDirection.Output, null, 28, 8);
            DataTable ds;

            // The context is resolved through IocInstance. It is disposed as soon as the table is
            // read; the output values are read afterwards from the parameter collection.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                ds = dbContext.QueryDataTable("Web_Query_SelfMadeReceiveCostsLine",
                    parameters, null, 120, CommandType.StoredProcedure);
            }




            sumData.Clear();
            // The totals and row count go into sumData only when rows came back. On an empty
            // result sumData stays empty, which sends AddSummaryItems to its all-zero branch.
            if (ds.Rows.Count > 0)
            {
                sumData.Add("RowCount", parameters.Get<int>("@intRowCount"));

                sumData.Add("orderqty", parameters.Get<decimal>("@orderqty"));
                sumData.Add("planqty", parameters.Get<decimal>("@planqty"));
                sumData.Add("taskqty", parameters.Get<decimal>("@taskqty"));
                sumData.Add("receiveqty", parameters.Get<decimal>("@receiveqty"));
                sumData.Add("materialtotal", parameters.Get<decimal>("@materialtotal"));
                sumData.Add("sharedirectlabour", parameters.Get<decimal>("@sharedirectlabour"));
                sumData.Add("sharefatoryburden", parameters.Get<decimal>("@sharefatoryburden"));
                sumData.Add("shareaidedproduction", parameters.Get<decimal>("@shareaidedproduction"));
                sumData.Add("shareotherfee", parameters.Get<decimal>("@shareotherfee"));
                sumData.Add("costtotal", parameters.Get<decimal>("@costtotal"));
                sumData.Add("instockqty", parameters.Get<decimal>("@instockqty"));
            }
            // The item count is set from @intRowCount whether or not rows were returned.
            SetItemCount(parameters.Get<int>("@intRowCount"));
            return ds;
        }
        protected override IHashObject DoSum(out int itemCount)
        {
            // Uses the row count Query saved under "RowCount", giving 0 when the last query
            // returned no rows.
            itemCount = sumData.GetValue<int>("RowCount", 0);
            return sumData;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                // The same rule as the detail report applies: cost sums become "****" unless the
                // session EID is 2 or LIMIT_CHECKCOSTPRICE is true.
                if (SessionManager.EID != 2 && !LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    items.Add("materialtotal", "****");
                    items.Add("sharedirectlabour", "****");
                    items.Add("sharefatoryburden", "****");
                    items.Add("shareotherfee", "****");
                    items.Add("shareaidedproduction", "****");
                    items.Add("costtotal", "****");

                    items.Add("orderqty", sumData["orderqty"]);
                    items.Add("planqty", sumData["planqty"]);
                    items.Add("taskqty", sumData["taskqty"]);
                    items.Add("receiveqty", sumData["receiveqty"]);
                    items.Add("instockqty", sumData["instockqty"]);
                }
                else
                {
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
                // With no stored sums, every summary column is still added, with 0, so the summary
                // row always has all eleven entries.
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
