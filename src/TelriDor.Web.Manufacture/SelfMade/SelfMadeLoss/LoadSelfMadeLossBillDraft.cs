/*
 * Lists self-made loss bill drafts that can be loaded, following the same pattern as the non-draft
 * page: Initialize sets default filters and stores a data provider in Context under "DataSource",
 * and Query passes the filters to the stored procedure Web_QuerySelfMadeStockBillIndexDraft. On
 * top of that it filters by audit status (IfAudit) and sends the client an audit-status list and
 * the IfSType user setting. Some parameter names differ from the non-draft procedure, for instance
 * @OperatorId and @BeginDate, so each name has to match its own procedure.
 */
using System;
using System.Data;

using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;


using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.Auditing;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeLoss
{
    /// <summary>
    /// 调入自制报损单草稿
    /// </summary>
    public class LoadSelfMadeLossBillDraft : SelectBillBaseController<LoadSelfMadeLossBillDraftPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The start date is the month-process date, and the end date is today formatted by
            // FormatCN.
            var firstDate = StypeMonthProcSetting.MonthProcDate;
            this.pageParams.StartDate = firstDate;
            this.pageParams.EndDate = DateTime.Now.FormatCN();
            this.pageParams.SID = 2;
            this.Context["DataSource"] = new LoadSelfMadeLossBillDraftDataProvider(this.pageParams);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // Unlike the non-draft page, billtype is sent to the client as a string here.
            var billtype = this.pageParams.BillType.ToString();

            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
            item.AddContext("billtype", billtype);
            item.AddContext("IfSType", UserConfigSetting.IfSType);
            // The dropdown items come from AuditStatusOfDraftBillHelper, and the selected value is
            // bound back into IfAudit.
            item.AddContext("auditlist", auditBindList());
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 绑定审核状态下拉列表
        /// </summary>
        /// <returns></returns>
        private IHashObjectList auditBindList()
        {
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);
        }
    }

    /// <summary>
    /// 调入自制报损单草稿DataSource
    /// </summary>
    [Serializable]
    public class LoadSelfMadeLossBillDraftDataProvider : ReportMemoryDataSource<LoadSelfMadeLossBillDraftPageParams>
    {
        public LoadSelfMadeLossBillDraftDataProvider(LoadSelfMadeLossBillDraftPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            // This empty table is overwritten by the query result before it is returned; if the
            // query throws, the exception propagates and nothing is returned.
            DataTable dt = new DataTable();
            SqlDbParameters sqlparameter = new SqlDbParameters();
            sqlparameter.Add("@OperatorId", SessionManager.EID);
            // This procedure takes @BeginDate, where the non-draft one takes @StartDate, even
            // though both read StartDate.
            sqlparameter.Add("@BeginDate", this.queryParams.StartDate);
            sqlparameter.Add("@EndDate", this.queryParams.EndDate);
            sqlparameter.Add("@SID", this.queryParams.SID);
            sqlparameter.Add("@WID", this.queryParams.WID);
            sqlparameter.Add("@DID", this.queryParams.DID);
            sqlparameter.Add("@EID", this.queryParams.EID);
            sqlparameter.Add("@Maker", this.queryParams.Maker);
            // Here BillCode is also turned from null into an empty string, on top of Remarks and
            // DiyConditon.
            sqlparameter.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            sqlparameter.Add("@Explain", this.queryParams.Explain);
            sqlparameter.Add("@Comment", this.queryParams.Comment);
            sqlparameter.Add("@BillType", this.queryParams.BillType);
            // IfAudit is sent as a string, and its default is "0".
            sqlparameter.Add("@IfAudit", this.queryParams.IfAudit);
            sqlparameter.Add("@Remarks", this.queryParams.Remarks.AsEmptyIfNull());
            sqlparameter.Add("@DiyConditon", this.queryParams.DiyConditon.AsEmptyIfNull());

            using (IDbContext dbContext = DbContextFactory.Create())
            {
                dt = dbContext.QueryDataTable("Web_QuerySelfMadeStockBillIndexDraft", sqlparameter, commandType: CommandType.StoredProcedure);
            }

            return dt;
        }

        public override void SetQueryParams(LoadSelfMadeLossBillDraftPageParams argument)
        {
            this.queryParams = argument;
        }

        public override string reportName()
        {
            return this.queryParams.BillType.ToString();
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
    public class LoadSelfMadeLossBillDraftPageParams : SelectBillPageBaseParams
    {
        public int BillType { get; set; }

        /// <summary>
        /// SID is a non-nullable int, so it is 0 if nothing sets it; Initialize sets it to 2.
        /// </summary>
        public int SID { get; set; }

        public string EID { get; set; }

        public string DID { get; set; }

        public string WID { get; set; }

        public string Maker { get; set; }

        public string BillCode { get; set; } = "";

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string IfAudit { get; set; } = "0";

        public string Remarks { get; set; } = "";

        public string DiyConditon { get; set; } = "";
    }
}
