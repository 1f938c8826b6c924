/*
 * Fetches one page of production plan detail rows, and their totals, from the
 * Web_SearchSelfMadePlanBillDetails stored procedure using the filters in the page parameters. The
 * constructor decides whether the first load is skipped, and SetQueryParams stores the filters.
 * Query turns the paging window into a page number, runs the procedure, records the total row
 * count and refills the shared sumData from the second result table. AddSummaryItems and DoSum
 * then read that sumData, so they reflect the totals of the most recent Query.
 */
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadePlan.Detail {
    using TelriDor.DbConnection;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.DataProviderQuery;
    using Galbenia.Web.Script;
    using System;
    using System.Data;

    [Serializable]
    public class SelfMadePlanDetailDataProvider : ReportSpDataSource<SelfMadePlanDetailPageParams> {
        /// <summary>
        /// Holds the procedure's result sets: index 0 is the page of rows and index 1 is the count
        /// and totals row.
        /// </summary>
        private DataTable[] table;

        public SelfMadePlanDetailDataProvider(SelfMadePlanDetailPageParams argument) : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            // The flag is set to true when PID is null or empty and to false otherwise.
            if (string.IsNullOrEmpty(argument.PID))
            {
                IsFirstSkipQuery = true;
            }
            else
            {
                IsFirstSkipQuery = false;
            }
        }

        public override void SetQueryParams(SelfMadePlanDetailPageParams arguemnt) {
            // Replaces the whole filter object; Query reads it through this.queryParams.
            queryParams = arguemnt;
        }

        protected override DataTable Query(int first, int count) {
            // This local shadows the field of the same name, so the filters below are read through
            // this.
            var queryParams = new SqlDbParameters();
            decimal pageNo = 1;
            // The zero-based offset becomes a one-based page number; for example, first 40 and
            // count 20 give ceiling(41/20) = 3, and first 0 gives 1. A count of 0 keeps page 1 and
            // sends a page size of 0.
            if (count != 0) {
                pageNo = Math.Ceiling(((decimal)first + 1) / (decimal)count);
            }
            queryParams.Add("@OperatorId", SessionManager.EID);
            queryParams.Add("@StartDate", this.queryParams.StartDate.AsEmptyIfNull());
            queryParams.Add("@EndDate", this.queryParams.EndDate.AsEmptyIfNull());
            // String filters pass through AsEmptyIfNull, while the state strings and ShowType are
            // added as they are.
            queryParams.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            queryParams.Add("@PlanStartDate", this.queryParams.PlanStartDate.AsEmptyIfNull());
            queryParams.Add("@PlanEndDate", this.queryParams.PlanEndDate.AsEmptyIfNull());
            queryParams.Add("@WIDs", this.queryParams.WID.AsEmptyIfNull());
            queryParams.Add("@EIDs", this.queryParams.EID.AsEmptyIfNull());
            queryParams.Add("@PIDs", this.queryParams.PID.AsEmptyIfNull());
            queryParams.Add("@PCIDs", this.queryParams.PCID.AsEmptyIfNull());
            queryParams.Add("@BrandIDs", this.queryParams.BrandID.AsEmptyIfNull());
            queryParams.Add("@AuditStatus", this.queryParams.AuditState);
            // Parameter names must match those declared by the procedure, so keep each spelling as
            // it is.
            queryParams.Add("@TasktStatus", this.queryParams.TaskState);
            queryParams.Add("@AbortStatus", this.queryParams.AbortState);
            queryParams.Add("@DoneStatus", this.queryParams.DoneState);
            queryParams.Add("@Comment", this.queryParams.Comment.AsEmptyIfNull());
            queryParams.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            queryParams.Add("@ShowType", this.queryParams.ShowType);
            queryParams.Add("@OrderBy", this.queryParams.OrderBy.AsEmptyIfNull());
            queryParams.Add("@PageNo", pageNo);
            queryParams.Add("@PageSize", count);
            // The context is disposed after the call; the returned tables stay in the field.
            using (IDbContext context = this.DbContextFactory.Create()) {
                table = context.ExecuteProcedureEx("Web_SearchSelfMadePlanBillDetails", queryParams);
            }
            // The total count comes from the first row of table 1 and is read before any emptiness
            // check, so this line needs that row to exist.
            SetItemCount(Convert.ToInt32(table[1].Rows[0]["count"]));
            // Clearing first means a page with no rows leaves no totals from an earlier query.
            sumData.Clear();
            // Totals are copied only when both the row set and the totals row are non-empty.
            if (table[0].Rows.Count > 0 && table[1].Rows.Count > 0) {
                DataRow rows = table[1].Rows[0];
                sumData.Add("qty", rows["qty"]);
                sumData.Add("stopqty", rows["stopqty"]);
                sumData.Add("taskqty", rows["taskqty"]);
                sumData.Add("reachqty", rows["reachqty"]);
                sumData.Add("floatqty", rows["floatqty"]);
                // Passes the whole totals table to the base helper, along with the user's
                // IsUseDefineTextSum setting.
                SumDataAdd(sumData, table[1], true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            return table[0];
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData) {
            // An empty sumData adds no summary items.
            if (sumData.Count > 0) {
                items.Add("qty", sumData["qty"]);
                items.Add("stopqty", sumData["stopqty"]);
                items.Add("taskqty", sumData["taskqty"]);
                items.Add("reachqty", sumData["reachqty"]);
                AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount) {
            // Reads the item count from rowCount, defaulting to 0, and returns the totals that
            // Query already computed without querying again.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        public override string reportName() {
            // A fixed report name.
            return "生产计划明细表";
        }
    }
}
