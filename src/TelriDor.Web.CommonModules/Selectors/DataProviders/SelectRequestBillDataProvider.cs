/*
 * Lists buy request bills for a report-backed selector by sending date, product, employee,
 * department, maker and text filters, the session operator and a fixed sort order to
 * Gp_QueryBill_BuyRequestIndex. SetQueryParams replaces the parameters Query reads, and the report
 * methods return constant identifiers to ReportMemoryDataSource.
 */
using System;
using System.Data;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class SelectRequestBillDataProvider: ReportMemoryDataSource<SelectRequestBillPageParam>
    {
        public SelectRequestBillDataProvider(SelectRequestBillPageParam queryParams): base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        { 
        }

        public override void SetQueryParams(SelectRequestBillPageParam argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            DataTable dataTable = new DataTable();

            SqlDbParameters dbParameters = new SqlDbParameters();
            // The three dates pass through as given, including null; the identifier and text
            // filters below are sent as empty strings when null.
            dbParameters.Add("@BeginDate", queryParams.StartDate);
            dbParameters.Add("@EndDate", queryParams.EndDate);
            dbParameters.Add("@RequestDate", queryParams.RequestDate);
            dbParameters.Add("@PIDs", queryParams.PIDs.AsEmptyIfNull());
            dbParameters.Add("@EId", queryParams.EID.AsEmptyIfNull());
            dbParameters.Add("@DId", queryParams.DID.AsEmptyIfNull());
            dbParameters.Add("@MakerEID", queryParams.MakerEID.AsEmptyIfNull());

            dbParameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dbParameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            dbParameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());

            dbParameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            

            dbParameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            // The operator is always the session's EID, whatever the page parameters hold.
            dbParameters.Add("@OperatorId", SessionManager.EID);
            dbParameters.Add("@IfAudit", queryParams.IfAudit);
            // A fixed sort fragment is passed: newest BillDate first, with ties broken by
            // a.BillCode.
            dbParameters.Add("@OrderBy", "BillDate DESC, a.BillCode");
            using (IDbContext db = DbContextFactory.Create())
            {
                // The context is disposed as soon as the table is read, leaving a detached
                // DataTable to return.
                dataTable =  db.QueryDataTable("Gp_QueryBill_BuyRequestIndex", dbParameters);
            }
            return dataTable;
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
        /// Returns a constant report name, unlike the ask/response provider, which derives it from
        /// the bill type.
        /// </summary>
        public override string reportName()
        {
            return "204";        
        }
    }
}
