/*
 * Feeds the ticket summary report from Web_SearchTicketList, using the same paging scheme as the
 * detail provider. Query sends the shared filter object, SumType and the session operator id, and
 * returns the first table as the page rows. It keeps the count and totals from the second table.
 * DoSum and AddSummaryItems pass those totals on to the footer, with salary values masked when
 * salary viewing is not allowed.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeTicket {
    [Serializable]
    public class SelfMadeTicketListDataProvider : ReportSpDataSource<SelfMadeTicketDetailParam> {
        public SelfMadeTicketListDataProvider(SelfMadeTicketDetailParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true) {
        }
        public override string reportName() {
            return "工票汇总表";
        }
        /// <summary>
        /// The item count comes from intRowCount in rowCount and defaults to 0; the totals returned
        /// are whatever the latest Query stored.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount) {
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }
        /// <summary>
        /// The page number is one-based: first 0 with count 50 gives ceiling(1 / 50) = 1, and first
        /// 100 gives ceiling(101 / 50) = 3; with count 0 the page stays 1.
        /// </summary>
        protected override DataTable Query(int first, int count) {
            DataTable[] table = new DataTable[2] ;
            decimal pagenum = 1;
            if (count != 0) {
                pagenum = Math.Ceiling(((decimal)first + 1) / count);
            }
            // Compared with the detail query, no bill codes, ProEid or custom condition are sent
            // here; SumType goes as @SumType, and the work group list goes as @workgroupid.
            var sqlParam = new SqlDbParameters()
                .Add("@OperatorId", SessionManager.EID)
                .Add("@StartDate", queryParams.StartDate.AsEmptyIfNull())
                .Add("@EndDate", queryParams.EndDate.AsEmptyIfNull())
                .Add("@WIDs", queryParams.WIDS.AsEmptyIfNull())
                .Add("@EIDs", queryParams.EIDS.AsEmptyIfNull())
                .Add("@PIDs", queryParams.PIDS.AsEmptyIfNull())
                .Add("@PCIDs", queryParams.PCID.AsEmptyIfNull())
                .Add("@BrandIDs", queryParams.BrandID.AsEmptyIfNull())
                .Add("@ProcedureIds", queryParams.ProcedureIdS)
                .Add("@workgroupid", queryParams.WorkGroupIdS)
                .Add("@Comment", queryParams.Comment.AsEmptyIfNull())
                .Add("@Explain", queryParams.Explain.AsEmptyIfNull())
                .Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull()) //增加排序字段
                .Add("@SumType", queryParams.SumType)
                .Add("@UidType", queryParams.UidType)
                .Add("@AuditStatus", queryParams.AuditState)
                //分页
                .Add("@PageNo", pagenum)
                .Add("@PageSize", count);

            using (IDbContext ctx = this.DbContextFactory.Create()) {
                table = ctx.ExecuteProcedureEx("Web_SearchTicketList", sqlParam);
            }
            // The second table's first row supplies the total row count for paging as well as the
            // totals read below.
            this.SetItemCount(Convert.ToInt32(table[1].Rows[0]["count"]));
            sumData.Clear();
            // Totals are read only when the summary table has a row; otherwise sumData stays empty
            // after the Clear above and no footer is built. The quantity keys here are qty and
            // qualifiedqty, not the m-prefixed names of the detail report.
            if (table[1].Rows.Count > 0) {
                DataRow row = table[1].Rows[0];
                sumData.Add("qty", row["qty"]);
                sumData.Add("qualifiedqty", row["qualifiedqty"]);
                sumData.Add("mconcessionqty", row["mconcessionqty"]);
                sumData.Add("mreportqty", row["mreportqty"]);
                sumData.Add("salary", row["salary"]);
                sumData.Add("msalary", row["msalary"]);
                sumData.Add("sumsalarynum", row["sumsalarynum"]);
                sumData.Add("salaryhor", row["salaryhor"]);
                sumData.Add("reporthour", row["reporthour"]);
                sumData.Add("sumsalaryhor", row["sumsalaryhor"]);
                sumData.Add("othersalary", row["othersalary"]);
                sumData.Add("sumsalary", row["sumsalary"]);
            }
            return table[0];
        }
        /// <summary>
        /// Without LIMIT_CHECKPROCEDURESALARY only the salary-derived totals are swapped for ****,
        /// while quantities and reporthour pass through; no further base summary items are added
        /// here.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData) {
            if (sumData.Count > 0) {
                items.Add("qty", sumData["qty"]);
                items.Add("qualifiedqty", sumData["qualifiedqty"]);
                items.Add("mconcessionqty", sumData["mconcessionqty"]);
                items.Add("mreportqty", sumData["mreportqty"]);
                items.Add("salary", LimitSetting.LIMIT_CHECKPROCEDURESALARY ? sumData["salary"] : "****");
                items.Add("msalary", LimitSetting.LIMIT_CHECKPROCEDURESALARY ? sumData["msalary"] : "****");
                items.Add("sumsalarynum", LimitSetting.LIMIT_CHECKPROCEDURESALARY ? sumData["sumsalarynum"] : "****");
                items.Add("salaryhor", LimitSetting.LIMIT_CHECKPROCEDURESALARY ? sumData["salaryhor"] : "****");
                items.Add("reporthour", sumData["reporthour"]);
                items.Add("sumsalaryhor", LimitSetting.LIMIT_CHECKPROCEDURESALARY ? sumData["sumsalaryhor"] : "****");
                items.Add("othersalary", LimitSetting.LIMIT_CHECKPROCEDURESALARY ? sumData["othersalary"] : "****");
                items.Add("sumsalary", LimitSetting.LIMIT_CHECKPROCEDURESALARY ? sumData["sumsalary"] : "****");
            }
        }
        /// <summary>
        /// Swaps in the new filter object, which the next Query call reads.
        /// </summary>
        public override void SetQueryParams(SelfMadeTicketDetailParam argument) {
            queryParams = argument;
        }
    }
}
