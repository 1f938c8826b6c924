/*
 * Lists draft self-made receive bills in a report, filtered by the fields of the page parameters.
 * The controller first sets default page parameters: the start date comes from the
 * month-processing setting, the end date is today and SID is 2. It then creates the data source
 * from those parameters and stores it in the page context under "DataSource". When the report
 * queries, the data source turns the parameters into stored-procedure arguments and returns the
 * resulting DataTable. The controller also sends matching dates, the bill type and an audit-status
 * list to the page, and exposes a web method that returns a load URL for a bill type.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI;
using System;
using System.Data;
using JalviTec.ORM;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeReceive
{
    public class LoadSelfMadeReceiveBillDraft : SelectBillBaseController<LoadSelfMadeReceiveBillDraftPageParams>
    {
        public override void Initialize()
        {
            // The base initialisation runs first, so the defaults below overwrite anything it sets
            // in pageParams.
            base.Initialize();
            string fromDate = StypeMonthProcSetting.MonthProcDate;
            this.pageParams.StartDate = fromDate;
            this.pageParams.EndDate = DateTime.Now.FormatCN();
            pageParams.SID = 2;
            // The data source is built only after the defaults are assigned, so it is created with
            // the preset date range and SID.
            this.Context["DataSource"] = new LoadSelfMadeMaterialBillDraftDataProvider(this.pageParams);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            string billType = pageParams.BillType.ToString();
            // These dates are recomputed the same way as in Initialize rather than read from
            // pageParams.
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
            item.AddContext("billtype", billType);
            item.AddContext("IfSType", UserConfigSetting.IfSType);
            // Passes false to the audit-status helper and sends its list to the client as
            // "auditlist".
            item.AddContext("auditlist", auditBindList());
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        IHashObjectList auditBindList()
        {
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);
        }
    }

    /// <summary>
    /// 自产入库单浏览报表数据源
    /// </summary>
    [Serializable]
    public class LoadSelfMadeMaterialBillDraftDataProvider : ReportMemoryDataSource<LoadSelfMadeReceiveBillDraftPageParams>
    {
        public LoadSelfMadeMaterialBillDraftDataProvider(LoadSelfMadeReceiveBillDraftPageParams queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            DataTable dataTable = new DataTable();
            SqlDbParameters parameters = new SqlDbParameters();

            // OperatorId is taken from the session, not from queryParams.
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@BeginDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@SID", queryParams.SID);
            parameters.Add("@WID", queryParams.WID);
            parameters.Add("@KID", queryParams.KID);
            parameters.Add("@EID", queryParams.EID);
            parameters.Add("@PID", queryParams.PID);
            parameters.Add("@DID", queryParams.DID);
            parameters.Add("@Maker", queryParams.Maker);
            // Only BillCode, Remarks and DiyConditon go through AsEmptyIfNull; every other filter
            // is passed as it stands, including null.
            parameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@Explain", queryParams.Explain);
            parameters.Add("@Comment", queryParams.Comment);
            parameters.Add("@BillType", queryParams.BillType);
            parameters.Add("@IfAudit", queryParams.IfAudit);
            parameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

            // The context is disposed when the query ends; if the procedure throws, the exception
            // propagates and no table is returned.
            using (var dbContext = base.DbContextFactory.Create())
            {
                dataTable = dbContext.QueryDataTable("Web_QuerySelfMadeReceiveBillIndexDraft", parameters,
                                   commandType: CommandType.StoredProcedure);
            }

            return dataTable;
        }

        public override void SetQueryParams(LoadSelfMadeReceiveBillDraftPageParams argument)
        {
            // Replaces the whole parameter object; later Query calls use the new filters.
            queryParams = argument;
        }

        public override string reportName()
        {
            // The report name is the numeric bill type as text, so BillType 5 gives "5".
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
    /// 自产入库单浏览报表参数类
    /// </summary>
    [Serializable]
    public class LoadSelfMadeReceiveBillDraftPageParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// BillCode, Remarks and DiyConditon default to "" and IfAudit defaults to "0"; the other
        /// string filters start as null.
        /// </summary>
        public int BillType { get; set; }
        public string BillCode { get; set; } = "";
        public int SID { get; set; }
        public string EID { get; set; }
        public string IfAudit { get; set; } = "0";
        public string WID { get; set; }
        public string KID { get; set; }
        public string PID { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string Remarks { get; set; } = "";
        public string DID { get; set; }
        public string Maker { get; set; }
        public string DiyConditon { get; set; } = "";
    }

}
