/*
 * Serves one page of rows and a set of column totals for a subcontract task detail report by
 * running a single stored procedure. SetQueryParams stores the filter object; Query turns those
 * filters and the requested row window into procedure parameters, returns the first result table
 * as the page, and copies the count and totals from the second table into sumData. AddSummaryItems
 * and DoSum then read that shared sumData, so they only hold totals after Query has run for the
 * current filters.
 */
namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractTask
{
    using Config;
    using DbConnection;
    using Galbenia.Web.Script;
    using CommonModules;
    using Web.Core.DataProviderQuery;
    using System;
    using System.Data;

    [Serializable]
    public class SubcontractTaskDetailDataProvider : ReportSpDataSource<SubcontractTaskDetailPageParams>
    {
        /// <summary>
        /// Holds the procedure's result sets; Query replaces it with whatever array the procedure
        /// returns, and only indexes 0 and 1 are read.
        /// </summary>
        DataTable[] table = new DataTable[2];

        /// <summary>
        /// Hands the base class the session connection-string getter, the filter object and a true
        /// flag; the body adds nothing.
        /// </summary>
        public SubcontractTaskDetailDataProvider(SubcontractTaskDetailPageParams argument)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, true)
        {

        }

        public override void SetQueryParams(SubcontractTaskDetailPageParams arguemnt)
        {
            // The stored filters are what the next Query call reads, so this must be set before
            // paging starts.
            queryParams = arguemnt;
        }
        /// <summary>
        /// Here first is the zero-based offset of the first wanted row and count is the page size.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {

            SqlDbParameters p = new SqlDbParameters();
            // The procedure expects a one-based page number, not a row offset, so it is derived
            // here.
            decimal pageIndex = 1;
            if (count != 0)
            {
                // For example, first = 20 and count = 10 gives ceil(21 / 10) = 3, and first = 0
                // gives ceil(0.1) = 1; a count of 0 skips this division and sends page 1 with page
                // size 0.
                pageIndex = Math.Ceiling(((decimal)first + 1) / count);
            }
            // The current session's EID is sent as the operator alongside the report filters.
            p.Add("@OperatorId", SessionManager.EID);
            p.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            p.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            p.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            p.Add("@DealBIDs", queryParams.DealBID.AsEmptyIfNull());
            p.Add("@EIDs", queryParams.EID.AsEmptyIfNull());
            p.Add("@PIDs", queryParams.PID.AsEmptyIfNull());
            p.Add("@PCIDs", queryParams.PCID.AsEmptyIfNull());
            p.Add("@BrandIDs", queryParams.BrandID.AsEmptyIfNull());
            // The status and type values are sent as they stand, unlike the text filters around
            // them, which go through AsEmptyIfNull.
            p.Add("@AuditStatus", queryParams.AuditState);
            p.Add("@AbortStatus", queryParams.AbortState);
            p.Add("@DoneStatus", queryParams.DoneState);
            p.Add("@SubcontractType", queryParams.SubcontractType);
            p.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            p.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            p.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            p.Add("@ShowType", queryParams.ShowType);
            p.Add("@diyconditon", queryParams.DiyConditon);
            p.Add("@subtask", queryParams.SubTask);
            p.Add("@redostate", queryParams.RedoState);
            p.Add("@BillQcState", queryParams.BillQcState);
            p.Add("@PqSendState", queryParams.PqSendState);
            p.Add("@PageNo", pageIndex);
            p.Add("@PageSize", count);
            // When ShowType is 1, empty plan dates are sent whatever the user entered, so the
            // plan-date range is not applied in that mode.
            if (queryParams.ShowType==1)
            {
                p.Add("@PlanStartDate", "");
                p.Add("@PlanEndDate", "");
            }
            else
            {
                p.Add("@PlanStartDate", queryParams.PlanStartDate.AsEmptyIfNull());
                p.Add("@PlanEndDate", queryParams.PlanEndDate.AsEmptyIfNull());
            }
           
            // The context is disposed when this block ends, but the returned tables are still used
            // after it.
            using (IDbContext hContext = DbContextFactory.Create())
            {
                // The code below expects the second table to hold one row with a count column and
                // the total columns.
                table = hContext.ExecuteProcedureEx("Web_SearchSubcontractTaskBill", p, null, null, CommandType.StoredProcedure, true);
            }
            // The total row count is read before any row check, so a second table with no rows
            // would fail here.
            this.SetItemCount(Convert.ToInt32(table[1].Rows[0]["count"]));
            // Clearing first keeps totals from an earlier query from surviving when the new page
            // is empty.
            this.sumData.Clear();
            // Totals are filled only when the page itself has rows; otherwise sumData stays empty,
            // which AddSummaryItems checks for.
            if (table[0].Rows.Count > 0 && table[1].Rows.Count > 0)
            {
                DataRow row = table[1].Rows[0];
                this.sumData.Add("qty", row["qty"]);
                this.sumData.Add("ntotal", row["ntotal"]);
                this.sumData.Add("reachqty", row["reachqty"]);
                this.sumData.Add("taxmoney", row["taxmoney"]);
                this.sumData.Add("taxtotal", row["taxtotal"]);
                this.sumData.Add("materialqty", row["materialqty"]);
                this.sumData.Add("materialbackqty", row["materialbackqty"]);
                this.sumData.Add("stopqty", row["stopqty"]);
                this.sumData.Add("qpqty", row["qpqty"]);
                this.sumData.Add("sumqty", row["sumqty"]);
                this.sumData.Add("dpqty", row["dpqty"]);
                this.sumData.Add("trashqty", row["trashqty"]);
                this.sumData.Add("redodpqty", row["redodpqty"]);
                this.sumData.Add("redotrashqty", row["redotrashqty"]);
                this.sumData.Add("backqpqty", row["backqpqty"]);
                this.sumData.Add("backdpqty", row["backdpqty"]);
                this.sumData.Add("backtrashqty", row["backtrashqty"]);
                this.sumData.Add("undonetrashqty", row["undonetrashqty"]);
                this.sumData.Add("undonedpqty", row["undonedpqty"]);
                this.sumData.Add("trashinstockqty", row["trashinstockqty"]);
                this.sumData.Add("pqreachqty", row["pqreachqty"]);
                this.sumData.Add("pqreachfloatqty", row["pqreachfloatqty"]);
                this.sumData.Add("qcreachqty", row["qcreachqty"]);
                this.sumData.Add("qcreachfloatqty", row["qcreachfloatqty"]);
                this.sumData.Add("pqqualifiedqty", row["pqqualifiedqty"]);
                this.sumData.Add("pqqualifiedfloatqty", row["pqqualifiedfloatqty"]);
                this.sumData.Add("pqconcessionqty", row["pqconcessionqty"]);
                this.sumData.Add("pqconcessionfloatqty", row["pqconcessionfloatqty"]);
                this.sumData.Add("pqtrashqty", row["pqtrashqty"]);
                this.sumData.Add("pqtrashfloatqty", row["pqtrashfloatqty"]);
                this.sumData.Add("pqrejectqty", row["pqrejectqty"]);
                this.sumData.Add("pqrejectfloatqty", row["pqrejectfloatqty"]);
                // Adds further totals from the same row, with flags that match the later
                // base.AddSummaryItems call.
                SumDataAdd(this.sumData,table[1], true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            return table[0];
        }

        /// <summary>
        /// Turns the totals gathered by Query into report summary items under the same keys.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            //如果没有数据集 则不添加合计项
            if (sumData.Count <= 0)
            {
                return;
            }
            items.Add("qty", sumData["qty"]);
            items.Add("ntotal", sumData["ntotal"]);
            items.Add("reachqty", sumData["reachqty"]);
            items.Add("taxmoney", sumData["taxmoney"]);
            items.Add("taxtotal", sumData["taxtotal"]);
            items.Add("materialqty", sumData["materialqty"]);
            items.Add("materialbackqty", sumData["materialbackqty"]);
            items.Add("stopqty", sumData["stopqty"]);
            items.Add("qpqty", sumData["qpqty"]);
            items.Add("dpqty", sumData["dpqty"]);
            items.Add("sumqty", sumData["sumqty"]);
            items.Add("trashqty", sumData["trashqty"]);
            items.Add("redodpqty", sumData["redodpqty"]);
            items.Add("redotrashqty", sumData["redotrashqty"]);
            items.Add("backqpqty", sumData["backqpqty"]);
            items.Add("backdpqty", sumData["backdpqty"]);
            items.Add("backtrashqty", sumData["backtrashqty"]);
            items.Add("undonedpqty", sumData["undonedpqty"]);
            items.Add("undonetrashqty", sumData["undonetrashqty"]);
            items.Add("trashinstockqty", sumData["trashinstockqty"]);
            items.Add("pqreachqty", sumData["pqreachqty"]);
            items.Add("pqreachfloatqty", sumData["pqreachfloatqty"]);
            items.Add("qcreachqty", sumData["qcreachqty"]);
            items.Add("qcreachfloatqty", sumData["qcreachfloatqty"]);
            items.Add("pqqualifiedqty", sumData["pqqualifiedqty"]);
            items.Add("pqqualifiedfloatqty", sumData["pqqualifiedfloatqty"]);
            items.Add("pqconcessionqty", sumData["pqconcessionqty"]);
            items.Add("pqconcessionfloatqty", sumData["pqconcessionfloatqty"]);
            items.Add("pqtrashqty", sumData["pqtrashqty"]);
            items.Add("pqtrashfloatqty", sumData["pqtrashfloatqty"]);
            items.Add("pqrejectqty", sumData["pqrejectqty"]);
            items.Add("pqrejectfloatqty", sumData["pqrejectfloatqty"]);
            // Uses the same flags and user setting as SumDataAdd so the extra totals added there
            // are also shown.
            base.AddSummaryItems(items, sumData,true,true, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// Returns the totals from the last Query; the item count comes from rowCount's intRowCount
        /// entry, with 0 passed as the fallback.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }

        public override string reportName()
        {
            // Fixed report title used by the base report machinery.
            return "委外加工任务明细表";
        }
    }
}
