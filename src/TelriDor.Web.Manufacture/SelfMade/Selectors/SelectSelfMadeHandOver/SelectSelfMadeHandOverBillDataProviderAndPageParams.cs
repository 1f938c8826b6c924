/*
 * Supplies the rows for a self-made hand-over bill selector report. SetQueryParams stores the
 * page's filter object in the base class field queryParams. Query then reads that field, turns the
 * values into named parameters for one stored procedure and returns the result table. Query reads
 * only what SetQueryParams last stored, so the filters must be set before each query. The params
 * class carries the filter values that the page posts.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeDispatch;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeHandOver
{
    [Serializable]
    public class SelectSelfMadeHandOverBillDataProvider : ReportMemoryDataSource<SelectSelfMadeHandOverBillPageParams>
    {
        /// <summary>
        /// Hands the session connection-string getter and the initial filter object to the base
        /// report source. The boolean is forwarded to the base as it stands.
        /// </summary>
        public SelectSelfMadeHandOverBillDataProvider(SelectSelfMadeHandOverBillPageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        public override void SetQueryParams(SelectSelfMadeHandOverBillPageParams argument)
        {
            // Replaces the whole filter set. Query reads nothing but this field, so the next query
            // always uses the values from the latest call.
            base.queryParams = argument;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // The operator is taken from SessionManager.EID, not from the OperatorId property of
            // the params object.
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@BillType", base.queryParams.BillType);
            parameters.Add("@StartDate", base.queryParams.StartDate);
            parameters.Add("@EndDate", base.queryParams.EndDate);
            parameters.Add("@WIDs", base.queryParams.WIDs);
            // Free-text and id-list filters pass through AsEmptyIfNull. WIDs, Pids, ProcedureType,
            // ProcedureId and ReportState are sent exactly as stored.
            parameters.Add("@EIDs", base.queryParams.EIDs.AsEmptyIfNull());
            parameters.Add("@DID", base.queryParams.DID.AsEmptyIfNull());
            parameters.Add("@Maker", base.queryParams.Maker.AsEmptyIfNull());
            parameters.Add("@BillCode", base.queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@Comment", base.queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@Explain", base.queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@ProcedureType", base.queryParams.ProcedureType);
            parameters.Add("@Pids", base.queryParams.Pids);
            parameters.Add("@ProcedureId", base.queryParams.ProcedureId);
            parameters.Add("@ReportState", base.queryParams.ReportState);
            parameters.Add("@IntroduceMode", base.queryParams.IntroduceMode);
            parameters.Add("@Remarks", base.queryParams.Remarks.AsEmptyIfNull());
            parameters.Add("@DiyConditon", base.queryParams.DiyConditon.AsEmptyIfNull());
            // Starts as an empty table and is replaced by the procedure's result inside the using
            // block.
            DataTable table = new DataTable();
            // The context is disposed at the end of the block, so only the returned table outlives
            // the connection.
            using (IDbContext context = base.DbContextFactory.Create())
            {
                table = context.QueryDataTable("Web_LoadSelfMadeHandOverBillIndex", parameters, null, null, CommandType.StoredProcedure, true);
            }
            return table;
        }

        public override string reportName()
        {
            return "708";
        }

        public override string GetReportType()
        {
            return "selfbill";
        }

        public override int GetType()
        {
            return 0; // app完工验收界面是采用的完工验收报表。selfbill
        }
    }

    /// <summary>
    /// Filter values posted by the hand-over selector page. The string fields hold raw text or id
    /// lists that Query forwards unchanged to the stored procedure.
    /// </summary>
    [Serializable]
    public class SelectSelfMadeHandOverBillPageParams : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        public int IntroduceMode { get; set; }
        public string ReportState { get; set; }
        public string WIDs { get; set; }
        public string EIDs { get; set; }
        public string DID { get; set; }
        public string Maker { get; set; }
        public string BillCode { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string ProcedureType { get; set; }
        public string Pids { get; set; }
        public string ProcedureId { get; set; }
        public int OperatorId { get; set; }
        public int DetailID { get; set; }
        public string Filter { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
    }
}
