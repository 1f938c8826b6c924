/*
 * Feeds the ticket detail report one page at a time from the stored procedure
 * Web_SearchTicketDetail. Query turns the requested row offset and page size into a one-based page
 * number. It sends the filters from SelfMadeTicketDetailParam with the session operator id and
 * returns the first result table as the page rows. The row count and column totals come from the
 * second table and are kept in sumData. DoSum hands sumData back, and AddSummaryItems turns it
 * into footer items, masking salary totals when salary viewing is not allowed.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using Newtonsoft.Json.Linq;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeTicket {
    [Serializable]
    public class SelfMadeTicketDetailDataProvider : ReportSpDataSource<SelfMadeTicketDetailParam> {
        /// <summary>
        /// Passes the session connection string getter and the filter object to the base class;
        /// queryParams, sumData, rowCount and DbContextFactory used below are not declared here.
        /// </summary>
        public SelfMadeTicketDetailDataProvider(SelfMadeTicketDetailParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true) {
        }
        public override string reportName() {
            return "工票明细表";
        }
        /// <summary>
        /// Reports the count stored under intRowCount in rowCount, or 0 when it is absent, and
        /// returns sumData as the most recent Query call left it, so the totals match the last page
        /// fetched.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount) {
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }
        /// <summary>
        /// first is a zero-based row offset and count is the page size; for first 40 and count 20,
        /// (40 + 1) / 20 = 2.05 rounds up to page 3, and first 0 gives page 1; a count of 0 keeps
        /// page 1 and still sends PageSize 0.
        /// </summary>
        protected override DataTable Query(int first, int count) {
            DataTable[] table = new DataTable[2] ;
            decimal pagenum = 1;
            if (count != 0) {
                pagenum = Math.Ceiling(((decimal)first + 1) / count);
            }
            // Text filters go through AsEmptyIfNull so unset values reach the procedure as empty
            // strings, while audit state, the procedure and work group lists, ProEid, DiyConditon,
            // DispatchBillcode and TaskBillcode are passed as they stand.
            var sqlParam = new SqlDbParameters()
                .Add("@OperatorId", SessionManager.EID)
                .Add("@StartDate", queryParams.StartDate.AsEmptyIfNull())
                .Add("@EndDate", queryParams.EndDate.AsEmptyIfNull())
                .Add("@BillCode", queryParams.BillCode.AsEmptyIfNull())
                .Add("@WIDs", queryParams.WIDS.AsEmptyIfNull())
                .Add("@EIDs", queryParams.EIDS.AsEmptyIfNull())
                .Add("@PIDs", queryParams.PIDS.AsEmptyIfNull())
                .Add("@PCIDs", queryParams.PCID.AsEmptyIfNull())
                .Add("@BrandIDs", queryParams.BrandID.AsEmptyIfNull())
                .Add("@AuditStatus", queryParams.AuditState)
                .Add("@ProcedureIds", queryParams.ProcedureIdS)
                .Add("@workgroupids", queryParams.WorkGroupIdS)
                .Add("@ProEid", queryParams.ProEid)
                .Add("@DiyConditon", queryParams.DiyConditon)
                .Add("@Comment", queryParams.Comment.AsEmptyIfNull())
                .Add("@Explain", queryParams.Explain.AsEmptyIfNull())
                .Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull()) //增加排序字段
                .Add("@ShowType", queryParams.ShowType)
                .Add("@DispatchBillcode",queryParams.DispatchBillcode) //增加派工单单号
                .Add("@TaskBillCode", queryParams.TaskBillcode) //增加任务单号
                .Add("@UidType", queryParams.UidType)
                //分页
                .Add("@PageNo", pagenum)
                .Add("@PageSize", count);
            // The context is disposed straight after the call, and the returned DataTables stay
            // readable because they hold their rows in memory.
            using (IDbContext ctx = this.DbContextFactory.Create()) {
                 table =ctx.ExecuteProcedureEx("Web_SearchTicketDetail", sqlParam);
            }
            // The second result set carries one summary row: its count column sets the total item
            // count used for paging, and its other columns hold the totals read below.
            this.SetItemCount(Convert.ToInt32(table[1].Rows[0]["count"]));
            // Totals from an earlier page are cleared first, so when no detail rows come back
            // sumData stays empty and AddSummaryItems adds nothing.
            sumData.Clear();
            if (table[0].Rows.Count > 0) {
                DataRow row = table[1].Rows[0];
                sumData.Add("mqty", row["mqty"]);
                sumData.Add("mqualifiedqty", row["mqualifiedqty"]);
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
                // Further totals from the same summary table are merged through the base
                // SumDataAdd, with the user's defined-text-sum setting passed along.
                this.SumDataAdd(this.sumData, table[1], true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            return table[0];
        }
        /// <summary>
        /// Builds footer items only when sumData has entries; quantity totals and reporthour are
        /// shown as they are, while each salary-derived total is replaced by the text **** unless
        /// LIMIT_CHECKPROCEDURESALARY is set.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData) {
            if (sumData.Count > 0) {
                items.Add("mqty", sumData["mqty"]);
                items.Add("mqualifiedqty", sumData["mqualifiedqty"]);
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
                // The base overload then adds the remaining summary items, using the same flags
                // that SumDataAdd used when Query filled them.
                this.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }
        /// <summary>
        /// Replaces the whole filter object, and the next Query call reads the new values.
        /// </summary>
        public override void SetQueryParams(SelfMadeTicketDetailParam argument) {
            queryParams = argument;
        }

    }
    //汇总查询参数
    [Serializable]
    public class SelfMadeTicketDetailParam : TelriDor.Web.Core.Pages.PageBaseParams {
        public string StartDate { get; set; }
        public string TaskBillcode { get; set; }
        public string DispatchBillcode { get; set; }//派工单号
        public string EndDate { get; set; }
        public string BillCode { get; set; }
        public string WIDS { get; set; }
        public string EIDS { get; set; }
        public string PIDS { get; set; }
        public string PCID { get; set; }
        public string BrandID { get; set; }
        public string ProcedureIdS { get; set; }
        public string WorkGroupIdS { get; set; }
        public string ProEid { get; set; }
        public string Remarks { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string AuditState { get; set; }
        public string AbortState { get; set; }
        public string DoneState { get; set; }
        public string ProcedureType { get; set; }
        public string ProcedureStatus { get; set; }
        public string PricingType { get; set; }
        public bool HasZero { get; set; }
        public int ShowType { get; set; }
        public int SumType { get; set; }
        public bool HasNoAudit { get; set; }
        public string Filter { get; set; }
        public int UidType { get; set; } = 4;
        public int PID { get; set; } = -1;
        public int EID { get; set; } = -1;
        public int WID { get; set; } = -1;
        public int WorkgroupId { get; set; } = -1;
        public int ProcedureId { get; set; } = -1;
        public string DiyConditon { get; set; } = "";

        public SelfMadeTicketDetailParam() {
        }
    }
}
