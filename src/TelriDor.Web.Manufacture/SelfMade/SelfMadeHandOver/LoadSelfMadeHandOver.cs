/*
 * Backs a page that lists and filters self-made hand-over bills. The controller seeds a params
 * object with a default date range and stores a data provider built from it in the page context
 * under "DataSource". On each query, the provider turns those params into stored-procedure
 * arguments and returns the result as a DataTable. Optional string filters go to the procedure as
 * empty strings when null, and the bill type argument is always the self-made hand-over value.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeHandOver
{
    /// <summary>
    /// Marked Serializable like its params class, so the provider can be serialized together with
    /// the filter values it holds.
    /// </summary>
    [Serializable]
    public class LoadSelfMadeHandOverBillDataProvider : ReportMemoryDataSource<LoadSelfMadeHandOverBilPageParams>
    {
        public LoadSelfMadeHandOverBillDataProvider(LoadSelfMadeHandOverBilPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }
        /// <summary>
        /// Replaces the params reference outright, so the next Query call reads only the new filter
        /// values and nothing is merged with the previous set.
        /// </summary>
        public override void SetQueryParams(LoadSelfMadeHandOverBilPageParams argument)
        {
            this.queryParams = argument;
        }

        protected override System.Data.DataTable Query()
        {
            // Starts empty but is overwritten by the procedure's result; if the query throws, the
            // exception propagates instead of this table being returned.
            DataTable orderDt = new DataTable();
            // The table is filled inside the using block, so all rows are read before the
            // connection is disposed.
            using (var connection = DbContextFactory.Create())
            {
                SqlDbParameters sqlparams = new SqlDbParameters();
                // The operator id comes from the session, not from the page params, so the client
                // cannot choose it.
                sqlparams.Add("@OperatorId", SessionManager.EID);
                // The dates are passed as given, without the null-to-empty conversion; Initialize
                // sets both as strings.
                sqlparams.Add("@BeginDate", queryParams.StartDate);
                sqlparams.Add("@EndDate", queryParams.EndDate);
                // AsEmptyIfNull sends an empty string for an unset filter; IfAudit, Remarks and
                // DiyConditon already default to "", which per their notes means no restriction.
                sqlparams.Add("@ifAudit", queryParams.IfAudit.AsEmptyIfNull());
                sqlparams.Add("@ProcedureId", queryParams.ProcedureId.AsEmptyIfNull());
                // SID is an int, so it is never null and needs no conversion; it is 0 when unset.
                sqlparams.Add("@SId", queryParams.SID);
                sqlparams.Add("@WID", queryParams.WID.AsEmptyIfNull());
                sqlparams.Add("@EId", queryParams.EID.AsEmptyIfNull());
                sqlparams.Add("@DID", queryParams.DID.AsEmptyIfNull());
                sqlparams.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
                sqlparams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
                sqlparams.Add("@PID", queryParams.PID.AsEmptyIfNull());
                sqlparams.Add("@explain", queryParams.Explain.AsEmptyIfNull());
                sqlparams.Add("@comment", queryParams.Comment.AsEmptyIfNull());
                // The bill type is fixed by the enum value, not taken from the params.
                sqlparams.Add("@BillType", (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE);
                sqlparams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
                sqlparams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
                orderDt = connection.QueryDataTable("Web_QuerySelfMadeHandOverBillIndexDraft", sqlparams, null, null, CommandType.StoredProcedure);
            }
            return orderDt;
        }

        public override string  reportName()
        {
           return "708";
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
    public class LoadSelfMadeHandOverBilPageParams : SelectBillPageBaseParams
    {
        public int SID
        {
            get;
            set;
        }
        public string WID
        {
            get;
            set;
        }

        public string EID
        {
            get;
            set;
        }

        public string DID
        {
            get;
            set;
        }

        public string Maker
        {
            get;
            set;
        }

        public string BillCode
        {
            get;
            set;
        }


        public string Explain
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        public string PID
        {
            get;
            set;
        }

        public string ProcedureId
        {
            get;
            set;
        }

        /// <summary>
        /// 只查询审核状态【0：草稿；1：审核中；2：已审】，默认是查全部
        /// </summary>
        public string IfAudit
        {
            get;
            set;
        } = "";
        /// <summary>
        /// 查询条件【是否有备注：0：没有；1：有；2：审核退回】，默认是查全部
        /// </summary>
        public string Remarks
        {
            get;
            set;
        } = "";


        /// <summary>
        /// 数据区分：预览时用
        /// 0：预览订单的统计，
        /// </summary>
        public string DiyConditon
        {
            get;
            set;
        } = "";
    }

    /// <summary>
    /// Page controller; it fills default dates and hands the page its data provider.
    /// </summary>
    public class LoadSelfMadeHandOver : SelectBillBaseController<LoadSelfMadeHandOverBilPageParams>
    {
        /// <summary>
        /// base.Initialize runs first, then both dates are overwritten: the start comes from the
        /// month-process date setting and the end is today formatted by FormatCN, all before the
        /// provider is built from pageParams.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            string Start = StypeMonthProcSetting.MonthProcDate;

            pageParams.StartDate = Start;
            pageParams.EndDate = DateTime.Now.FormatCN();
            Context["DataSource"] = new LoadSelfMadeHandOverBillDataProvider(pageParams);

        }

        /// <summary>
        /// Sends the same default dates to the client context, computing them again instead of
        /// reading pageParams, along with the IfSType user setting.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
            item.AddContext("IfSType", UserConfigSetting.IfSType);
        }
        
        /// <summary>
        /// Exposed to client script; it only delegates the bill-type lookup to
        /// SelectorUtilsService.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
