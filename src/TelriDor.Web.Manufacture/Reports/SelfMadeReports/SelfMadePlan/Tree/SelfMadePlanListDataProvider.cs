/*
 * Fetches one page of the production plan list report from Web_SearchSelfMadePlanBillList. It uses
 * the same paging, parameter and totals steps as the line report provider, but reads
 * SelfMadePlanListPageParams and its upper-case ID properties. Query stores the totals row in
 * sumData, DoSum returns it with the item count, and AddSummaryItems copies the eight quantity
 * totals into the summary whenever any are present.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadePlan.Tree
{
    [Serializable]
    public class SelfMadePlanListDataProvider : SpDataProviderBase<SelfMadePlanListPageParams>
    {
        /// <summary>
        /// Overwritten by each Query, with index 0 holding the page rows and index 1 the totals
        /// row.
        /// </summary>
        DataTable[] table = new DataTable[2];
        public SelfMadePlanListDataProvider(SelfMadePlanListPageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
        }
        public override void SetQueryParams(SelfMadePlanListPageParams arguemnt)
        {
            base.queryParams = arguemnt;
        }
        protected override System.Data.DataTable Query(int first, int count)
        {
            SqlDbParameters p = new SqlDbParameters();

            decimal page = 1;
            if (count != 0)
            {
                // For example, first 40 with count 20 gives ceiling(41/20), which is 3. A count of
                // 0 leaves page 1.
                page = Math.Ceiling((first + 1.0M) / count);
            }

            p.Add("@OperatorId", SessionManager.EID);
            p.Add("@Parid", this.queryParams.ParId.AsEmptyIfNull());
            p.Add("@StartDate", this.queryParams.StartDate.AsEmptyIfNull());
            p.Add("@EndDate", this.queryParams.EndDate.AsEmptyIfNull());
            p.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            p.Add("@PlanStartDate", this.queryParams.PlanStartDate.AsEmptyIfNull());
            p.Add("@PlanEndDate", this.queryParams.PlanEndDate.AsEmptyIfNull());
            p.Add("@WIDs", this.queryParams.WID.AsEmptyIfNull());
            p.Add("@EIDs", this.queryParams.EID.AsEmptyIfNull());
            p.Add("@PIDs", this.queryParams.PID.AsEmptyIfNull());
            p.Add("@PCIDs", this.queryParams.PCID.AsEmptyIfNull());
            p.Add("@BrandIDs", this.queryParams.BrandID.AsEmptyIfNull());
            p.Add("@AuditStatus", this.queryParams.AuditState);
            p.Add("@TasktStatus", this.queryParams.TaskState);
            p.Add("@AbortStatus", this.queryParams.AbortState);
            p.Add("@DoneStatus", this.queryParams.DoneState);
            p.Add("@Comment", this.queryParams.Comment.AsEmptyIfNull());
            p.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            p.Add("@OrderBy", this.queryParams.OrderBy.AsEmptyIfNull());
            p.Add("@PageNo", page);
            p.Add("@PageSize", count);
            // Filled by the procedure and passed to SetItemCount once the call completes.
            p.Add("@ColumnCount", null, dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);

            using (var dbContext = DbContextFactory.Create())
            {
                table = dbContext.ExecuteProcedureEx("Web_SearchSelfMadePlanBillList", p);
            }

            SetItemCount(p.Get<Int32>("@ColumnCount"));

            // Reset before filling, so an empty result leaves no stale totals behind.
            sumData.Clear();

            // table[1] must contain a row whenever table[0] has rows, or Rows[0] throws.
            if (table[0].Rows.Count > 0)
            {
                var row = table[1].Rows[0];
                sumData.Add("qty", row["qty"]);
                sumData.Add("stopqty", row["stopqty"]);
                sumData.Add("taskqty", row["taskqty"]);
                sumData.Add("reachqty", row["reachqty"]);
                sumData.Add("floatqty", row["floatqty"]);
                sumData.Add("stopfloatqty", row["stopfloatqty"]);
                sumData.Add("taskfloatqty", row["taskfloatqty"]);
                sumData.Add("reachfloatqty", row["reachfloatqty"]);
            }
            return table[0];
        }

        /// <summary>
        /// The parameter sumData hides the field of the same name, so only the object passed in is
        /// read.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("stopqty", sumData["stopqty"]);
                items.Add("taskqty", sumData["taskqty"]);
                items.Add("reachqty", sumData["reachqty"]);
                items.Add("floatqty", sumData["floatqty"]);
                items.Add("stopfloatqty", sumData["stopfloatqty"]);
                items.Add("taskfloatqty", sumData["taskfloatqty"]);
                items.Add("reachfloatqty", sumData["reachfloatqty"]);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count comes from rowCount's intRowCount entry rather than from the
            // procedure's output parameter.
            itemCount = rowCount.GetValue<int>("intRowCount");
            return sumData;
        }
    }
}
