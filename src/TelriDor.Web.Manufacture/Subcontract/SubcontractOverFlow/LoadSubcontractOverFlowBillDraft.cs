/*
 * Serves the page for choosing a subcontract stock bill from the draft list. Initialize sets a
 * default date range and SID on the page parameters. It then stores a
 * LoadSubcontractOverFlowBillDraftDataProvider built from them in Context. The provider's Query
 * sends those filters and the session operator to the Web_QuerySubcontractStockBillIndexDraft
 * stored procedure. InitializeContext gives the client the same defaults, the IfSType setting and
 * a list of draft audit statuses.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application;
using System;
using System.Data;
using System.Web;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractOverFlow
{
    public class LoadSubcontractOverFlowBillDraft : SelectBillBaseController<LoadSubcontractOverFlowBillDraftPageParams>
    {

        public override void Initialize()
        {
            // Runs first, so the date and SID values assigned after it are the ones that stay.
            base.Initialize();
            string monthProcDate = StypeMonthProcSetting.MonthProcDate;
            pageParams.StartDate = monthProcDate;
            pageParams.EndDate = DateTime.Now.FormatCN();
            // Same starting SID as the non-draft load page.
            pageParams.SID = 2;
            Context["DataSource"] = new LoadSubcontractOverFlowBillDraftDataProvider(pageParams);
        }
        protected override void InitializeContext(InitializeContextList item)
        {
            // Unlike the non-draft page, the bill type reaches the client as a string.
            string textType = pageParams.BillType.ToString();
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("endDate", DateTime.Now.FormatCN(), false);
            item.AddContext("billtype", textType, false);
            item.AddContext("IfSType", UserConfigSetting.IfSType, false);
            // The audit status choices come from AuditStatusOfDraftBillHelper.BindAuditStatus
            // called with false.
            item.AddContext("auditlist", auditBindList(), false);
        }

        #region webmethod

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates to the shared selector service, exactly as the non-draft load page does.
            return CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billtype);
        }
        private IHashObjectList auditBindList()
        {
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);
        }
        #endregion
    }

    [Serializable()]
    public class LoadSubcontractOverFlowBillDraftDataProvider : ReportMemoryDataSource<LoadSubcontractOverFlowBillDraftPageParams>
    {

        public LoadSubcontractOverFlowBillDraftDataProvider(LoadSubcontractOverFlowBillDraftPageParams queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }

        protected override DataTable Query()
        {
            DataTable dataTable = new DataTable();
            var parm = new SqlDbParameters();
            // @OperatorId is the session user, independent of the @EID filter sent a few lines
            // below.
            parm.Add("@OperatorId", SessionManager.EID);
            // The start of the range is sent as @BeginDate, not @StartDate as in the non-draft
            // query.
            parm.Add("@BeginDate", this.queryParams.StartDate);
            parm.Add("@EndDate", this.queryParams.EndDate);
            parm.Add("@SID", this.queryParams.SID);
            parm.Add("@DealBID", this.queryParams.DealBID);
            parm.Add("@DID", this.queryParams.DID);
            parm.Add("@EID", this.queryParams.EID);
            parm.Add("@Maker", this.queryParams.Maker);
            // BillCode, Remarks and DiyConditon are mapped from null to empty; the other string
            // filters go through unchanged.
            parm.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            parm.Add("@Explain", this.queryParams.Explain);
            parm.Add("@Comment", this.queryParams.Comment );
            parm.Add("@BillType", this.queryParams.BillType);
            // IfAudit is a string defaulting to "0" and is passed as text.
            parm.Add("@IfAudit", this.queryParams.IfAudit);
            parm.Add("@Remarks", this.queryParams.Remarks.AsEmptyIfNull());
            parm.Add("@DiyConditon", this.queryParams.DiyConditon.AsEmptyIfNull());
            using (var db = DbContextFactory.Create())
            {
                // The table is assigned inside the using block and returned after the context has
                // been disposed.
                dataTable = db.QueryDataTable("Web_QuerySubcontractStockBillIndexDraft", parm, commandType: CommandType.StoredProcedure);
            }
            return dataTable;
        }
        public override void SetQueryParams(LoadSubcontractOverFlowBillDraftPageParams argument)
        {
            base.queryParams = argument;
        }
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
    [Serializable]
    public class LoadSubcontractOverFlowBillDraftPageParams : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        /// <summary>
        /// A plain int here, so unlike the non-draft parameters SID cannot be left unset.
        /// </summary>
        public int SID { get; set; }
        public string EID { get; set; }
        public string DID { get; set; }
        public string DealBID { get; set; }
        public string Maker { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string BillCode { get; set; } = "";
        public string IfAudit { get; set; } = "0";
        public string Remarks { get; set; } = "";
        public string DiyConditon { get; set; } = "";
    }
}
