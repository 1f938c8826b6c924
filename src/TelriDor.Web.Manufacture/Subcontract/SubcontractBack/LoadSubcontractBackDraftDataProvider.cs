/*
 * Supplies the rows for the subcontract-back draft selection list. The constructor passes the
 * session connection string and the page parameters to the ReportMemoryDataSource base.
 * SetQueryParams swaps in a new LoadSubcontractBackDraftPageParam. Query maps its fields to named
 * parameters and runs the stored procedure Web_LoadSubcontractBackDraft, returning the resulting
 * DataTable.
 */
using System;
using System.Data;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractBack
{
    [Serializable()]
    public class LoadSubcontractBackDraftDataProvider : ReportMemoryDataSource<LoadSubcontractBackDraftPageParam>
    {
        public LoadSubcontractBackDraftDataProvider(LoadSubcontractBackDraftPageParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param)
        {

        }

        public override void SetQueryParams(LoadSubcontractBackDraftPageParam argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// DealBIDs, ClientBIDs and BIDs are added as they are, while the later string filters go
        /// through AsEmptyIfNull. Product and material PIDs, KOutIDs and IfAudit are draft-only
        /// filters. IfAudit defaults to "0" in the parameter class.
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters sql = new SqlDbParameters();

            // The operator is taken from the session's EID, not from anything the client posts.
            sql.Add("@OperatorID", SessionManager.EID);
            sql.Add("@StartDate", queryParams.StartDate);
            sql.Add("@EndDate", queryParams.EndDate);
            sql.Add("@SID", queryParams.SID);
            sql.Add("@DealBIDs", queryParams.DealBIDs);
            sql.Add("@CID", queryParams.CID);
            sql.Add("@ClientBIDs", queryParams.ClientBIDs);
            sql.Add("@BIDs", queryParams.BIDs);
            sql.Add("@EIDs", queryParams.EIDs.AsEmptyIfNull());
            sql.Add("@DIDs", queryParams.DIDs.AsEmptyIfNull());
            sql.Add("@KOutIDs", queryParams.KOutIDs.AsEmptyIfNull());

            sql.Add("@Makers", queryParams.Makers.AsEmptyIfNull());
            sql.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            sql.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            sql.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            sql.Add("@ProductPIDs", queryParams.ProductPIDs.AsEmptyIfNull());
            sql.Add("@MaterialPIDs", queryParams.MaterialPIDs.AsEmptyIfNull());
            sql.Add("@ProductRemarks", queryParams.ProductRemarks.AsEmptyIfNull());
            sql.Add("@MaterialRemarks", queryParams.MaterialRemarks.AsEmptyIfNull());

            sql.Add("@IfAudit", queryParams.IfAudit);
            sql.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            DataTable result;

            // One context is opened per query and disposed after the procedure returns; the
            // DataTable is then returned.
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                result = ctx.QueryDataTable("Web_LoadSubcontractBackDraft", sql, null, default(int?), CommandType.StoredProcedure);
            }

            return result;
        }
        /// <summary>
        /// These return fixed values that match the bill provider: "805", "bill" and 1.
        /// </summary>
        public override string reportName()
        {
            return "805";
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
