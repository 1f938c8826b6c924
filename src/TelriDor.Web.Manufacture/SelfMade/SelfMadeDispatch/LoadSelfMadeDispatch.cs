/*
 * Lists self-made dispatch bills for a bill-selection page. The controller sets the date range to
 * run from the month-processing date up to today. It hands its parameter object to a data provider
 * stored under the "DataSource" context key and sends the same date defaults to the client. The
 * provider's Query turns each filter, plus the session operator and a fixed bill type, into
 * parameters for one stored procedure and returns its result table.
 */
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.UI;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Logger;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Manufacture.SelfMade.SelfMadeDispatch;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Data.Common;
using JalviTec.ORM;
using AutoMapper;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeDispatch
{
    public class LoadSelfMadeDispatch : SelectBillBaseController<LoadSelfMadeDispatchBilPageParams>
    {
        /// <summary>
        /// Sets the server-side query range and builds the provider from the same pageParams
        /// object, so the provider queries with whatever filters that object holds.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            String startDate = StypeMonthProcSetting.MonthProcDate;
            this.pageParams.StartDate = startDate;
            // The end date is today's date formatted by FormatCN, matching the endDate value sent
            // to the client in InitializeContext.
            this.pageParams.EndDate = DateTime.Now.FormatCN();
            this.Context["DataSource"] = new LoadSelfMadeDispatchBillDataProvider(this.pageParams);
        }

        /// <summary>
        /// Gives the client the same start and end defaults that Initialize puts in pageParams, so
        /// the initial filter and the first query agree; IfSType is passed through from the user
        /// configuration.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item )
        {
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
            item.AddContext("IfSType", UserConfigSetting.IfSType);
        }

        /// <summary>
        /// Client-callable lookup that passes the given bill type straight to SelectorUtilsService
        /// and returns its load URL.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }

    /// <summary>
    /// In-memory report source whose rows come from the Query method below, run against the session
    /// connection string given to the base constructor.
    /// </summary>
    [Serializable]
    public class LoadSelfMadeDispatchBillDataProvider : ReportMemoryDataSource<LoadSelfMadeDispatchBilPageParams>
    {
        public LoadSelfMadeDispatchBillDataProvider(LoadSelfMadeDispatchBilPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {

        }

        /// <summary>
        /// Replaces the whole parameter object rather than merging fields, so any filter left out
        /// of the new argument is lost.
        /// </summary>
        public override void SetQueryParams(LoadSelfMadeDispatchBilPageParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            // This empty table is returned only if the assignment inside the using block is never
            // reached.
            DataTable table = new DataTable();
            SqlDbParameters SqlDbParameters = new SqlDbParameters();
            // The operator id comes from the session, not from the client-supplied parameters.
            SqlDbParameters.Add("@OperatorId", SessionManager.EID);
            SqlDbParameters.Add("@BeginDate", this.queryParams.StartDate);
            SqlDbParameters.Add("@EndDate", this.queryParams.EndDate);
            SqlDbParameters.Add("@ifAudit", this.queryParams.IfAudit.AsEmptyIfNull());
            SqlDbParameters.Add("@IsDone", this.queryParams.IsDone.AsEmptyIfNull());
            SqlDbParameters.Add("@ProcedureType", this.queryParams.ProcedureType.AsEmptyIfNull());
            SqlDbParameters.Add("@DispatchHandOverStatus", this.queryParams.DispatchHandOverStatus.AsEmptyIfNull());
            SqlDbParameters.Add("@AbortStatus", this.queryParams.AbortStatus.AsEmptyIfNull());
            SqlDbParameters.Add("@PlanStartDate", this.queryParams.PlanStartDate.AsEmptyIfNull());
            SqlDbParameters.Add("@PlanEndDate", this.queryParams.PlanEndDate.AsEmptyIfNull());
            // SID is an int, so it is passed as is and is 0 when the client never set it.
            SqlDbParameters.Add("@SId", this.queryParams.SID);
            SqlDbParameters.Add("@WID", this.queryParams.WID.AsEmptyIfNull());
            SqlDbParameters.Add("@EId", this.queryParams.EID.AsEmptyIfNull());
            SqlDbParameters.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            SqlDbParameters.Add("@PID", this.queryParams.PID.AsEmptyIfNull());
            SqlDbParameters.Add("@DID", this.queryParams.DID.AsEmptyIfNull());
            SqlDbParameters.Add("@Maker", this.queryParams.Maker.AsEmptyIfNull());
            SqlDbParameters.Add("@explain", this.queryParams.Explain.AsEmptyIfNull());
            SqlDbParameters.Add("@comment", this.queryParams.Comment.AsEmptyIfNull());
            // The bill type is fixed here rather than taken from the parameters, and it is the
            // same value reportName returns.
            SqlDbParameters.Add("@BillType", (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
            SqlDbParameters.Add("@Remarks", this.queryParams.Remarks.AsEmptyIfNull());
            SqlDbParameters.Add("@DiyConditon", this.queryParams.DiyConditon.AsEmptyIfNull());
            // The database context is disposed as soon as the procedure returns, so the table must
            // be fully read inside this block.
            using (var dbcontext = DbContextFactory.Create())
            {
                table = dbcontext.QueryDataTable("Web_QuerySelfMadeDispatchBillIndexDraft", SqlDbParameters, commandType: CommandType.StoredProcedure);
            }

            return table;
        }

        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// Returns a fixed value that pairs with the "bill" report type above.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }

        /// <summary>
        /// Names the report by the numeric value of the self-made dispatch bill type, for example
        /// "42" if that enum value were 42.
        /// </summary>
        public override string reportName()
        {
            return ((int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE).ToString();
        }
    }

    /// <summary>
    /// Filter values posted by the selection page; each property maps to one stored-procedure
    /// parameter in Query.
    /// </summary>
    [Serializable]
    public class LoadSelfMadeDispatchBilPageParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// 工序ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 完成标识
        /// </summary>
        public string IsDone { get; set; }
        /// <summary>
        /// 车间ID
        /// </summary>
        public string WID { get; set; }
        public string EID { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 产品ID  produceid
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 订单ID
        /// </summary>
        public string DID { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string Maker { get; set; }
        /// <summary>
        /// 计划结束日期
        /// </summary>
        public string PlanEndDate { get; set; }
        /// <summary>
        /// 计划开始日期
        /// </summary>
        public string PlanStartDate { get; set; }
        /// <summary>
        /// 班制类别
        /// </summary>
        public string ProcedureType { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public string IfAudit { get; set; } = "";
        /// <summary>
        /// 终止单状态
        /// </summary>
        public string AbortStatus { get; set; } = "0";
        /// <summary>
        /// 是否待核验01
        /// </summary>
        public string DispatchHandOverStatus { get; set; } = "4";
        public string Remarks { get; set; } = "";
        /// <summary>
        /// 自定条件
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }
}
