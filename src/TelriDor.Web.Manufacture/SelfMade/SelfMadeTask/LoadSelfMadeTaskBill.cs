/*
 * Backs a page for picking self-made task bills to load into another bill. Initialize fills the
 * page parameters with a default date range and stores a LoadSelfMadeTaskBillDataProvider built
 * from them under Context["DataSource"]. When that provider runs Query, it sends every filter from
 * the parameter object, plus the session operator and a fixed bill type, to one stored procedure
 * and returns the resulting DataTable. LoadSelfMadeTaskBilPageParams carries the filters, and most
 * of them have defaults.
 */
using System;
using Galbenia.Web.Ajax;
using System.Web;
using AutoMapper;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeTask
{
    public class LoadSelfMadeTaskBill : SelectBillBaseController<LoadSelfMadeTaskBilPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            
            //initialize date range
            base.pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            base.pageParams.EndDate = DateTime.Now.FormatCN();
            
            Context["DataSource"] = new LoadSelfMadeTaskBillDataProvider(base.pageParams);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // The same start and end values used in Initialize are also sent as context entries,
            // together with the user's IfSType setting.
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
            item.AddContext("IfSType", UserConfigSetting.IfSType);
        }
        
        //直接选择引用
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Hands the bill type straight to SelectorUtilsService and returns whatever URL object
            // it produces.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }

    /// <summary>
    /// Report data source for the picker. The connection string comes from the current session, and
    /// the filters come from the page parameter object passed in.
    /// </summary>
    [Serializable()]
    public class LoadSelfMadeTaskBillDataProvider : ReportMemoryDataSource<LoadSelfMadeTaskBilPageParams>
    {
         public LoadSelfMadeTaskBillDataProvider(LoadSelfMadeTaskBilPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        public override void SetQueryParams(LoadSelfMadeTaskBilPageParams argument)
        {
            // Swaps the filter object, so the next Query call reads the new values.
            this.queryParams = argument;
        }

        protected override System.Data.DataTable Query()
        {
            // The parameter names here must match the ones the stored procedure declares. The
            // operator is taken from the session and not from the page filters.
            System.Data.DataTable dt = new System.Data.DataTable();
            
            SqlDbParameters dispatchParams = new SqlDbParameters();
            dispatchParams.Add("@OperatorId", SessionManager.EID);
            dispatchParams.Add("@BeginDate", queryParams.StartDate);
            dispatchParams.Add("@EndDate", queryParams.EndDate);
            dispatchParams.Add("@ifAudit", queryParams.IfAudit );
            dispatchParams.Add("@DispatchStatus", queryParams.DispatchStatus);
            dispatchParams.Add("@ProcedureType", queryParams.ProcedureType);
            dispatchParams.Add("@MaterialStatus", queryParams.MaterialStatus);
            dispatchParams.Add("@AbortStatus", queryParams.AbortStatus);
            dispatchParams.Add("@taskstate", queryParams.TaskState);
            dispatchParams.Add("@PlanStartDate", queryParams.PlanStartDate);
            dispatchParams.Add("@PlanEndDate", queryParams.PlanEndDate);
            dispatchParams.Add("@SelfMadeType", queryParams.SelfMadeType);
            dispatchParams.Add("@IsMain", queryParams.IsMain);
            dispatchParams.Add("@SId", queryParams.SID);
            dispatchParams.Add("@WID", queryParams.WID);
            dispatchParams.Add("@EId", queryParams.EID);
            // BillCode, Remarks and DiyConditon go through AsEmptyIfNull, so a null value is sent
            // as an empty string. The other string filters are passed as they are.
            dispatchParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dispatchParams.Add("@PID", queryParams.PID);
            dispatchParams.Add("@explain", queryParams.Explain);
            dispatchParams.Add("@comment", queryParams.Comment);
            // The bill type is fixed to the self-made task bill and can't be changed from the
            // page.
            dispatchParams.Add("@BillType", (int)BillType.SELFMADE_TASKBILL_VCHTYPE);
            dispatchParams.Add("@DID", queryParams.DID);
            dispatchParams.Add("@Maker", queryParams.Maker);
          
            dispatchParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dispatchParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());



            // The context is disposed as soon as the query returns, and the filled DataTable is
            // then handed back.
            using (IDbContext db = base.DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_QuerySelfMadeTaskBillIndexDraft", dispatchParams);
            }
            return dt;
        }

        public override string GetReportType()
        {
            return "bill";
        }
        public override int GetType()
        {
            return 1;
        }

        public override string reportName()
        {
            return "701";
        }
    }

    /// <summary>
    /// Filter values for the picker. An unset filter keeps its default here, such as 99 for IsMain
    /// or "0" for PID and WID, and that default is passed to the stored procedure unchanged.
    /// </summary>
    [Serializable()]
    public class LoadSelfMadeTaskBilPageParams : SelectBillPageBaseParams
    {
        public int SID { get; set; }
        public string EID { get; set; }
        public string BillCode { get; set; } = "";
        public string AbortStatus { get; set; } = "";
        public string IfAudit { get; set; } = "";
        public string TaskState { get; set; }
        public string DispatchStatus { get; set; } = "";
        public string ProcedureType { get; set; } = "";
        public string MaterialStatus { get; set; } = "";
        public string SelfMadeType { get; set; } = "";
        public int IsMain { get; set; } = 99;
        public string PlanEndDate { get; set; } = "";
        public string PlanStartDate { get; set; } = "";
        public string PID { get; set; } = "0";
        public string Explain { get; set; } = "";
        public string Comment { get; set; } = "";
        public string WID { get; set; } = "0";
        public string DID { get; set; }
        public string Maker { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
    }
}
