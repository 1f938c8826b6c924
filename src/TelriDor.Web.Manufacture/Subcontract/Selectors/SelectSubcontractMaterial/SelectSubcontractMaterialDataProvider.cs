/*
 * Returns draft bill rows for the list page by calling one stored procedure. It sends every filter
 * from the pager parameters, with the operator taken from the session. The controller creates it
 * from its page parameters, and SetQueryParams can replace them. GetReportType, GetType and
 * reportName give the base data source the fixed text "bill", the number 1, and the bill type's
 * text.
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
    public class SelectSubcontractMaterialDataProvider : ReportMemoryDataSource<SelectSubcontractMaterialPagerParams>
    {
        public SelectSubcontractMaterialDataProvider(SelectSubcontractMaterialPagerParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// Builds the parameter set, resolves a context factory through IocInstance, runs the
        /// procedure and returns its table.
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters dbParams = new SqlDbParameters();
            // The operator id comes from the session, so the client cannot choose it.
            dbParams.Add("@OperatorID", SessionManager.EID);
            dbParams.Add("@BillType", queryParams.BillType);
            dbParams.Add("@StartDate", queryParams.StartDate);
            dbParams.Add("@EndDate", queryParams.EndDate);
            // The controller sets SID to 2 during Initialize, so that value reaches the procedure
            // unless something changes it later.
            dbParams.Add("@SID", queryParams.SID);
            // Every string filter except IfAudit is passed through AsEmptyIfNull, because most of
            // these properties have no defaults.
            dbParams.Add("@DealBIDs", queryParams.DealBIDs.AsEmptyIfNull());
            dbParams.Add("@EIDs", queryParams.EIDs.AsEmptyIfNull());
            dbParams.Add("DIDs", queryParams.DIDs.AsEmptyIfNull());
            dbParams.Add("KIDs", queryParams.KIDs.AsEmptyIfNull());
            dbParams.Add("Makers", queryParams.Makers.AsEmptyIfNull());
            dbParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParams.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParams.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dbParams.Add("@ProductPIDs", queryParams.ProductPIDs.AsEmptyIfNull());
            dbParams.Add("@MaterialPIDs", queryParams.MaterialPIDs.AsEmptyIfNull());
            dbParams.Add("@ProductRemarks", queryParams.ProductRemarks.AsEmptyIfNull());
            dbParams.Add("@MaterialRemarks", queryParams.MaterialRemarks.AsEmptyIfNull());
            // IfAudit is sent as is. It defaults to "0", so it is not null unless it is explicitly
            // cleared.
            dbParams.Add("@IfAudit", queryParams.IfAudit);
            dbParams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

            DataTable data = new DataTable();

            // The using block disposes the context once the table has been read.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                data = dbContext.QueryDataTable("Web_LoadSubcontractMaterialIndexDraft", dbParams, null, null, CommandType.StoredProcedure, true);
            }

            return data;
        }

        public override void SetQueryParams(SelectSubcontractMaterialPagerParams argument)
        {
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
            // For example, bill type 802 gives the report name "802".
            return queryParams.BillType.ToString();
        }
    }
}
