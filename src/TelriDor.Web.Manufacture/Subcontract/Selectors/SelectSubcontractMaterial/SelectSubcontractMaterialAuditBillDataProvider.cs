/*
 * Returns audited bill rows by calling one stored procedure, with filters taken from the
 * audit-page parameters. The controller creates it from its page parameters, and SetQueryParams
 * can replace them. GetReportType, GetType and reportName give the base data source the fixed text
 * "bill", the number 1, and the bill type's text.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using System;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractMaterial
{
    [Serializable]
    public class SelectSubcontractMaterialAuditBillDataProvider : ReportMemoryDataSource<SelectSubcontractMaterialAuditBillPageParams>
    {
        public SelectSubcontractMaterialAuditBillDataProvider(SelectSubcontractMaterialAuditBillPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// Builds the parameters, resolves a context factory through IocInstance rather than using
        /// the base class factory, runs the procedure and returns the table.
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters dbParams = new SqlDbParameters();
            // The operator id comes from the session, not from the client-supplied parameters.
            dbParams.Add("@OperatorID", SessionManager.EID);
            dbParams.Add("@BillType", queryParams.BillType);
            dbParams.Add("@StartDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            dbParams.Add("@SID", queryParams.SID);
            // The list-style filters have no defaults in the parameter class, so AsEmptyIfNull is
            // applied to them here.
            dbParams.Add("@DealBIDs", queryParams.DealBIDs.AsEmptyIfNull());
            dbParams.Add("@EIDs", queryParams.EIDs.AsEmptyIfNull());
            dbParams.Add("DIDs", queryParams.DIDs.AsEmptyIfNull());
            dbParams.Add("KIDs", queryParams.KIDs.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            // IfRedword is an int, so it is sent as 0 when it is unset.
            dbParams.Add("@IfRedWord", queryParams.IfRedword);
            // Maker is passed without AsEmptyIfNull and has no default, so it may be null.
            dbParams.Add("@Maker", queryParams.Maker);
            dbParams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

            DataTable data = new DataTable();

            // The using block disposes the context after the table is filled. If the query throws,
            // the exception propagates out of Query.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                data = dbContext.QueryDataTable("Web_QuerySubcontractMaterialIndexAudit", dbParams, null, null, CommandType.StoredProcedure, true);
            }

            return data;
        }

        public override void SetQueryParams(SelectSubcontractMaterialAuditBillPageParams argument)
        {
            // Swaps in a new filter object, which the next Query call uses.
            this.queryParams = argument;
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
            return queryParams.BillType.ToString();
        }
    }
}
