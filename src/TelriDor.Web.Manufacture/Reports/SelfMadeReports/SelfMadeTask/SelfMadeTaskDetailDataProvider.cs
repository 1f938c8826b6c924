/*
 * Serves one paged task-detail report by calling the stored procedure Web_SearchSelfMadeTaskBill,
 * which returns two result sets: the rows for the requested page, and a single row holding the
 * total row count and the column totals. Query turns the grid's first-row and row-count window
 * into a page number and passes the filters. It keeps both result sets in the table field, sets
 * the item count, and refills the shared sumData with the totals. AddSummaryItems and DoSum later
 * read that same sumData, so they reflect only the most recent Query.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using JalviTec.ORM;
using SummaryItemCollection = Galbenia.Web.Script.SummaryItemCollection;
using IHashObject = Galbenia.Web.Script.IHashObject;


namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeTask
{
    [Serializable]
    public class SelfMadeTaskDetailDataProvider : ReportSpDataSource<SelfMadeTaskDetailPageParams>
    {
        /// <summary>
        /// Holds the result sets from the latest Query. Index 0 is the page of rows and index 1 is
        /// the one-row totals set, which carries the "count" column and every sum column. The two
        /// empty slots set here are replaced by the array the procedure call returns.
        /// </summary>
        private DataTable[] table = new DataTable[2];

        public SelfMadeTaskDetailDataProvider(SelfMadeTaskDetailPageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
        }

        /// <summary>
        /// Replaces the parameter object that the next Query reads. Nothing is copied, so later
        /// changes the caller makes to that object are seen by later queries.
        /// </summary>
        public override void SetQueryParams(SelfMadeTaskDetailPageParams arguemnt)
        {
            this.queryParams = arguemnt;
        }

        /// <summary>
        /// Returns one page of rows and, as a side effect, updates the item count and sumData from
        /// the second result set.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters dbParameters = new SqlDbParameters();
            decimal pageno = 1;
            if (count != 0)
            {
                // Converts a zero-based first row into a one-based page number. For example,
                // first=40 and count=20 give (40+1)/20 = 2.05, which rounds up to page 3, and
                // first=0 gives page 1. When count is 0 the division is skipped and page 1 is
                // used, but a page size of 0 is still sent.
                pageno = Math.Ceiling(((decimal)(first) + 1) / count);
            }

            dbParameters.Add("@OperatorId", SessionManager.EID);
            // Text filters go through AsEmptyIfNull. The status, type and flag values further down
            // are sent as they are.
            dbParameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            dbParameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            dbParameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParameters.Add("@WIDs", queryParams.WID.AsEmptyIfNull());
            dbParameters.Add("@EIDs", queryParams.EID.AsEmptyIfNull());
            dbParameters.Add("@PIDs", queryParams.PID.AsEmptyIfNull());
            dbParameters.Add("@PCIDs", queryParams.PCID.AsEmptyIfNull());
            dbParameters.Add("@BrandIDs", queryParams.BrandID.AsEmptyIfNull());
            dbParameters.Add("@AuditStatus", queryParams.AuditState);
            dbParameters.Add("@AbortStatus", queryParams.AbortState);
            dbParameters.Add("@DoneStatus", queryParams.DoneState);
            dbParameters.Add("@SelfMadeType", queryParams.SelfMadeType);
            dbParameters.Add("@DiyConditon", queryParams.DiyConditon);
            dbParameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParameters.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());

            dbParameters.Add("@ShowType", queryParams.ShowType);
            dbParameters.Add("@subtask", queryParams.SubTask);
            dbParameters.Add("@RedoState", queryParams.RedoState);
            dbParameters.Add("@ProcedureType", queryParams.ProcedureType);
            dbParameters.Add("@procedureid", queryParams.Procedureid);
            dbParameters.Add("@BillQcState", queryParams.BillQcState);
            dbParameters.Add("@PqSendState", queryParams.PqSendState);

            // With ShowType 1, empty plan dates are sent whatever the caller set, so the plan-date
            // filter is left out for that view.
            if (queryParams.ShowType == 1)
            {
                dbParameters.Add("@PlanStartDate", "");
                dbParameters.Add("@PlanEndDate", "");
            }
            else
            {
                dbParameters.Add("@PlanStartDate", queryParams.PlanStartDate.AsEmptyIfNull());
                dbParameters.Add("@PlanEndDate", queryParams.PlanEndDate.AsEmptyIfNull());
            }

            dbParameters.Add("@PageNo", pageno);
            dbParameters.Add("@PageSize", count);

            using (var dbContext = DbContextFactory.Create())
            {
                // The returned array replaces the table field. The lines below assume it holds at
                // least two tables and that the second has a row.
                table = dbContext.ExecuteProcedureEx("Web_SearchSelfMadeTaskBill", dbParameters, null, null,
                    CommandType.StoredProcedure, true);
            }

            // The total count is read from the totals row even when the page itself is empty. If
            // the second result set has no rows, this throws before any totals are touched.
            SetItemCount(Convert.ToInt32(table[1].Rows[0]["count"]));
            // The totals are cleared before any refill, so an empty page leaves no totals from an
            // earlier query behind.
            sumData.Clear();

            // Totals are copied only when the page has rows. An empty result therefore leaves
            // sumData empty, and AddSummaryItems then adds nothing.
            if (table[0].Rows.Count > 0)
            {
                DataRow sumRow = this.table[1].Rows[0];

                sumData.Add("qty", sumRow["qty"]);
                sumData.Add("reachqty", sumRow["reachqty"]);
                sumData.Add("materialqty", sumRow["materialqty"]);
                sumData.Add("handoverqty", sumRow["handoverqty"]);
                sumData.Add("materialbackqty", sumRow["materialbackqty"]);
                sumData.Add("handoverfloatqty", sumRow["handoverfloatqty"]);
                sumData.Add("dispatchqty", sumRow["dispatchqty"]);
                sumData.Add("reportqty", sumRow["reportqty"]);
                sumData.Add("stopqty", sumRow["stopqty"]);
                sumData.Add("qpqty", sumRow["qpqty"]);
                sumData.Add("dpqty", sumRow["dpqty"]);
                sumData.Add("sumqty", sumRow["sumqty"]);
                sumData.Add("trashqty", sumRow["trashqty"]);
                sumData.Add("redodpqty", sumRow["redodpqty"]);
                sumData.Add("redotrashqty", sumRow["redotrashqty"]);
                sumData.Add("undonetrashqty", sumRow["undonetrashqty"]);
                sumData.Add("undonedpqty", sumRow["undonedpqty"]);
                sumData.Add("trashinstockqty", sumRow["trashinstockqty"]);
                sumData.Add("pqreachqty", sumRow["pqreachqty"]);
                sumData.Add("pqreachfloatqty", sumRow["pqreachfloatqty"]);
                sumData.Add("qcreachqty", sumRow["qcreachqty"]);
                sumData.Add("qcreachfloatqty", sumRow["qcreachfloatqty"]);
                sumData.Add("pqqualifiedqty", sumRow["pqqualifiedqty"]);
                sumData.Add("pqqualifiedfloatqty", sumRow["pqqualifiedfloatqty"]);
                sumData.Add("pqconcessionqty", sumRow["pqconcessionqty"]);
                sumData.Add("pqconcessionfloatqty", sumRow["pqconcessionfloatqty"]);
                sumData.Add("pqtrashqty", sumRow["pqtrashqty"]);
                sumData.Add("pqtrashfloatqty", sumRow["pqtrashfloatqty"]);
                sumData.Add("pqrejectqty", sumRow["pqrejectqty"]);
                sumData.Add("pqrejectfloatqty", sumRow["pqrejectfloatqty"]);

                // Passes the same totals row on for further sums, using the user setting that is
                // also passed in AddSummaryItems.
                SumDataAdd(sumData, table[1], true, true, UserConfigSetting.IsUseDefineTextSum);
            }

            return table[0];
        }

        /// <summary>
        /// Moves the totals that Query stored in sumData into the summary items under the same
        /// keys. The Count check matches the empty-page case, in which Query stores nothing.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("reachqty", sumData["reachqty"]);
                items.Add("materialqty", sumData["materialqty"]);
                items.Add("handoverqty", sumData["handoverqty"]);
                items.Add("materialbackqty", sumData["materialbackqty"]);
                items.Add("handoverfloatqty", sumData["handoverfloatqty"]);
                items.Add("dispatchqty", sumData["dispatchqty"]);
                items.Add("reportqty", sumData["reportqty"]);
                items.Add("stopqty", sumData["stopqty"]);
                items.Add("sumqty", sumData["sumqty"]);
                items.Add("stopqty", sumData["stopqty"]);
                items.Add("qpqty", sumData["qpqty"]);
                items.Add("dpqty", sumData["dpqty"]);
                items.Add("redodpqty", sumData["redodpqty"]);
                items.Add("trashqty", sumData["trashqty"]);
                items.Add("redotrashqty", sumData["redotrashqty"]);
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

                // Adds the further summary items with the same flags and user setting that
                // SumDataAdd received in Query.
                AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // Takes the item count from the "intRowCount" entry of rowCount, or 0 when it is
            // absent. The returned object is the same sumData instance that Query fills.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);

            return sumData;
        }

        public override String reportName()
        {
            // Returns the fixed report title.
            return "生产任务明细表";
        }
    }
}
