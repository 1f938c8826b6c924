/*
 * Backs a selector page that lists draft subcontract loss bills, following the same pattern as the
 * non-draft loader. Initialize sets default dates and SID on pageParams and hands them to a data
 * provider stored as Context["DataSource"]. Query sends the filters and the session operator to
 * Web_QuerySubcontractStockBillIndexDraft and returns the table. Unlike the non-draft page, the
 * filters carry an audit state, IfAudit. The client context also gets the IfSType user setting and
 * a list of audit statuses.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService.Auditing;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractLoss
{
    public class LoadSubcontractLossBillDraft : SelectBillBaseController<LoadSubcontractLossBillDraftPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Start defaults to the month-processing date and end to today via FormatCN. Both are
            // assigned after base.Initialize, so they override it for these fields.
            var startdate = StypeMonthProcSetting.MonthProcDate;
            pageParams.StartDate = startdate;
            pageParams.EndDate = DateTime.Now.FormatCN();
            // SID defaults to 2 here as well and reaches the procedure as @SID.
            pageParams.SID = 2;
            Context["DataSource"] = new LoadSubcontractLossBillDraftDataProvider(pageParams);
        }
        protected override void InitializeContext(InitializeContextList item)
        {
            // billtype goes to the client as a string here, where the non-draft page sends the
            // number.
            var billType = pageParams.BillType.ToString();
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
            item.AddContext("billtype", billType);
            // IfSType is read from the user configuration; the audit list comes from auditBindList
            // below.
            item.AddContext("IfSType", UserConfigSetting.IfSType);
            item.AddContext("auditlist", auditBindList());//增加审核状态
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 绑定审核状态集合
        /// </summary>
        /// <returns></returns>
        private IHashObjectList auditBindList()
        {
            // Passes false to BindAuditStatus and returns its list unchanged as the auditlist
            // context value.
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);
        }
    }

    [Serializable]
    public class LoadSubcontractLossBillDraftDataProvider : ReportMemoryDataSource<LoadSubcontractLossBillDraftPageParams>
    {
        public LoadSubcontractLossBillDraftDataProvider(LoadSubcontractLossBillDraftPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {

        }
        protected override DataTable Query()
        {
            var dt = new DataTable();
            var sqlParameter = new SqlDbParameters();
            sqlParameter.Add("@OperatorId", SessionManager.EID);
            sqlParameter.Add("@BeginDate", this.queryParams.StartDate);
            sqlParameter.Add("@EndDate", this.queryParams.EndDate);
            sqlParameter.Add("@SID", this.queryParams.SID);
            sqlParameter.Add("@DealBID", this.queryParams.DealBID);
            sqlParameter.Add("@DID", this.queryParams.DID);
            sqlParameter.Add("@EID", this.queryParams.EID);
            // BillCode, Remarks and DiyConditon go through AsEmptyIfNull; the other string filters
            // are sent as they are.
            sqlParameter.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            sqlParameter.Add("@Explain", this.queryParams.Explain);
            sqlParameter.Add("@Comment", this.queryParams.Comment);
            sqlParameter.Add("@BillType", this.queryParams.BillType);
            // IfAudit is a string whose default is "0", so a page that never sets it queries with
            // "0".
            sqlParameter.Add("@IfAudit", this.queryParams.IfAudit);
            sqlParameter.Add("@Maker", this.queryParams.Maker);
            sqlParameter.Add("@Remarks", this.queryParams.Remarks.AsEmptyIfNull());
            sqlParameter.Add("@DiyConditon", this.queryParams.DiyConditon.AsEmptyIfNull());
            using (var db = DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_QuerySubcontractStockBillIndexDraft", sqlParameter, null, null, CommandType.StoredProcedure, true);
            }
            return dt;
        }

        /// <summary>
        /// Stores the reference Query reads, so later edits to argument affect the next query.
        /// </summary>
        public override void SetQueryParams(LoadSubcontractLossBillDraftPageParams argument)
        {
            this.queryParams = argument;
        }

        /// <summary>
        /// Uses the bill type as text; for example, 45 becomes "45".
        /// </summary>
        public override string reportName()
        {
            return queryParams.BillType.ToString();
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }
    }

    /// <summary>
    /// SID is a non-nullable int here, so it is 0 unless set. BillCode, IfAudit, Remarks and
    /// DiyConditon start with non-null defaults.
    /// </summary>
    [Serializable]

    public class LoadSubcontractLossBillDraftPageParams : SelectBillPageBaseParams
    {
        public string BillCode { get; set; } = "";
        public string IfAudit { get; set; } = "0";
        public int BillType { get; set; }
        public int SID { get; set; }
        public string EID { get; set; }
        public string DID { get; set; }
        public string DealBID { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string Maker { get; set; }
        public string Remarks { get; set; } = "";
        public string DiyConditon { get; set; } ="";
    }
}
