/*
 * Queries draft self-made plan bills for a selection page. The page's SelfMadePlanSelectPageParams
 * object arrives through the constructor or SetQueryParams. Query turns it into parameters for the
 * Web_QuerySelfMadePlanBillIndexDraft stored procedure and returns the rows as a DataTable. The
 * report name is the bill type and the report type is "bill", as in the overflow sources.
 */
using System;

using TelriDor.Common;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadePlan
{
    [Serializable]
    public class SelfMadePlanSelectBillDataProvider : ReportMemoryDataSource<SelfMadePlanSelectPageParams>
    {
        public SelfMadePlanSelectBillDataProvider(SelfMadePlanSelectPageParams queryParams) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }
        #region 查询范围，参数
        /// <summary>
        /// Swaps in a new filter object; Query reads whatever object is set when it runs.
        /// </summary>
        public override void SetQueryParams(SelfMadePlanSelectPageParams argument)
        {
            this.queryParams = argument;
        }
        #endregion
        protected override DataTable Query()
        {
            DataTable dt = new DataTable();
            SqlDbParameters sqlparams = new SqlDbParameters();
            // The operator is taken from the session, not from the page parameters.
            sqlparams.Add("@OperatorId", SessionManager.EID);
            sqlparams.Add("@BeginDate", queryParams.StartDate);
            sqlparams.Add("@EndDate", queryParams.EndDate);
            sqlparams.Add("@DoneStatus", queryParams.DoneStatus);
            sqlparams.Add("@AbortStatus", queryParams.AbortStatus);
            sqlparams.Add("@PlanStartDate", queryParams.PlanStartDate);
            sqlparams.Add("@PlanEndDate", queryParams.PlanEndDate);
            // The status filters and plan dates go through as the page sent them, null included.
            sqlparams.Add("@ifAudit", queryParams.IfAudit);
            sqlparams.Add("@SId", queryParams.SID);
            // The ID, maker, bill-code and product filters pass through AsEmptyIfNull; Remarks and
            // DiyConditon have no initializer in this parameter class and get the same call below.
            sqlparams.Add("@DID", queryParams.DID.AsEmptyIfNull());
            sqlparams.Add("@MAKER", queryParams.MAKER.AsEmptyIfNull());
            sqlparams.Add("@WID", queryParams.WID.AsEmptyIfNull());
            sqlparams.Add("@EId", queryParams.EID.AsEmptyIfNull());
            sqlparams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            sqlparams.Add("@PID", queryParams.PID.AsEmptyIfNull());
            sqlparams.Add("@explain", queryParams.Explain);
            sqlparams.Add("@comment", queryParams.Comment);
            sqlparams.Add("@BillType", queryParams.BillType);//单据类型
            sqlparams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            sqlparams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            using (var db = this.DbContextFactory.Create())
            {
                // The context is disposed when the block ends, and only the table is returned.
                dt= db.QueryDataTable("Web_QuerySelfMadePlanBillIndexDraft", sqlparams, null, null, CommandType.StoredProcedure);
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

        /// <summary>
        /// The bill type becomes the report name as text, e.g. BillType 12 yields "12".
        /// </summary>
        public override string reportName()
        {
            return queryParams.BillType.ToString();
        }
    }
}
