/*
 * Returns bill rows for the selection page by calling one stored procedure, with filters taken
 * from the page parameters. The controller creates it from its page parameters, and SetQueryParams
 * can later replace them. reportName, GetReportType and GetType give the base data source fixed
 * identifiers, plus the bill type as the report name.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor;
using System;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeTicket
{
    [Serializable]
    public class LoadSelfMadeTicketBillDataProvider : ReportMemoryDataSource<LoadSelfMadeTicketBillPageParams>
    {
        public LoadSelfMadeTicketBillDataProvider(LoadSelfMadeTicketBillPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// Builds the parameter set, opens a context from the base factory, runs the procedure and
        /// returns its table. If the using block is never reached, the empty table created first is
        /// what gets returned.
        /// </summary>
        protected override DataTable Query()
        {
            DataTable data = new DataTable();
            SqlDbParameters dbParams = new SqlDbParameters();
            // The operator id comes from the session, not from the page parameters, so a client
            // cannot set it.
            dbParams.Add("@OperatorId", SessionManager.EID);
            dbParams.Add("@BeginDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SID", queryParams.SID);
            dbParams.Add("@Maker", queryParams.Maker);
            dbParams.Add("@ProcedureID", queryParams.ProcedureID);
            dbParams.Add("@EID", queryParams.EID);
            dbParams.Add("@PID", queryParams.PID);
            dbParams.Add("@DID", queryParams.DID);
            // Only BillCode, Remarks and DiyConditon go through AsEmptyIfNull. The other strings
            // are passed as they are, and DID has no default, so it can be null here.
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@Explain", queryParams.Explain);
            dbParams.Add("@Comment", queryParams.Comment);
            dbParams.Add("@BillType", queryParams.BillType);
            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            // The using block disposes the context once the table has been read.
            using (IDbContext db = base.DbContextFactory.Create())
            {
                data = db.QueryDataTable("Web_QuerySelfMadeTicketBillIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }
            return data;
        }

        public override void SetQueryParams(LoadSelfMadeTicketBillPageParams argument)
        {
            // Replaces the whole parameter object. The next Query call uses the new filters.
            this.queryParams = argument;
        }

        public override string reportName()
        {
            // The report name is the bill type's text, for example 802 gives "802".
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

}
