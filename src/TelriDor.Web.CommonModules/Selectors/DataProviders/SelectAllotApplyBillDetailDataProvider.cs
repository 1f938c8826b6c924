/*
 * Provides allot apply bill detail rows for a report-backed selector by sending the bill number,
 * completion filter, product, remarks and session operator to Web_LoadAllotApplyBillDetails.
 * SetQueryParams replaces the parameters Query reads, and the three report methods return fixed
 * values to ReportMemoryDataSource.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using TelriDor;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class SelectAllotApplyBillDetailDataProvider : ReportMemoryDataSource<SelectAllotApplyBillPageParam>

    {
        public SelectAllotApplyBillDetailDataProvider(SelectAllotApplyBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        { }

        protected override System.Data.DataTable Query()
        {

            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@BillNumberID", queryParams.BillNumberID);
            dbParameters.Add("@CompletedNotClude", queryParams.IsIncludeCompleted);
            // Null PID and Remarks are sent as empty strings; the bill number and completion flag
            // go through unchanged.
            dbParameters.Add("@pid", queryParams.PID.AsEmptyIfNull()) ;
            dbParameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            // The operator comes from the session rather than the page parameters, so results
            // depend on who is logged in.
            dbParameters.Add("@operatornid", SessionManager.EID);




            using (IDbContext db = DbContextFactory.Create())
            {
                // Returning inside the using block still disposes the context after the table is
                // read.
                return db.QueryDataTable("Web_LoadAllotApplyBillDetails", dbParameters);
            }
        }
        public override void SetQueryParams(SelectAllotApplyBillPageParam queryParams)
        {
            this.queryParams = queryParams;
        }
        public override string GetReportType()
        {
            return "bill";
        }
        public override int GetType()
        {
            return 2;
        }
        public override string reportName()
        {
            return "22";
        }
      
    }
}
