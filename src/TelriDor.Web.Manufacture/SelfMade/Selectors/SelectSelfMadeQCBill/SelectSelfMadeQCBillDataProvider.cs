/*
 * Loads the QC bill index rows. Query gathers the page filters into parameters for the stored
 * procedure Web_LoadSelfMadePQBillIndex and returns its table. The operator comes from the
 * session, not from the parameters. The detail provider shares reportName "728" and the "bill"
 * type and differs by GetType, which is 1 here and 2 there.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeQCBill
{
    [Serializable]
    public class SelectSelfMadeQCBillDataProvider: ReportMemoryDataSource<SelectSelfMadeQCBillPageParams>
    {
        public SelectSelfMadeQCBillDataProvider(SelectSelfMadeQCBillPageParams queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {

        }

        protected override DataTable Query()
        {
           var dt = new DataTable();
            var sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@BeginDate", queryParams.StartDate);
            sqlParameters.Add("@EndDate", queryParams.EndDate);
            // A null Sid is sent as 0. For example, an unset Sid gives @SId = 0.
            sqlParameters.Add("@SId", queryParams.Sid ?? 0);
            // Wid, Eid, Did, BillCode and Diyconditon pass through AsEmptyIfNull. Remarks,
            // Comment, PIDS and Explain are added as they are and may be null.
            sqlParameters.Add("@Wid", queryParams.Wid.AsEmptyIfNull());
            sqlParameters.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            sqlParameters.Add("@DId", queryParams.Did.AsEmptyIfNull());
            sqlParameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            // The operator always comes from the current session, so a value placed in the
            // parameters cannot change it.
            sqlParameters.Add("@OperatorId", SessionManager.EID);
            sqlParameters.Add("@Status", queryParams.Status);
            sqlParameters.Add("@IfAudit", queryParams.IfAudit);
            sqlParameters.Add("@Isini", queryParams.IsIni);

            sqlParameters.Add("@SourceBillType", queryParams.SourceBillType);
            sqlParameters.Add("@Remarks", queryParams.Remarks);
            sqlParameters.Add("@Comment", queryParams.Comment);
            sqlParameters.Add("@PIDS", queryParams.PIDS);
            sqlParameters.Add("@Explain",queryParams.Explain);
            // The sort order is fixed here. It names the alias "a", so it depends on how the
            // procedure writes its SQL.
            sqlParameters.Add("@OrderBy","BillDate DESC, a.BillCode");
            sqlParameters.Add("@BillType",queryParams.BillType);
            sqlParameters.Add("@diyconditon", queryParams.Diyconditon.AsEmptyIfNull());
            // The context is disposed when the using block ends, after the table has been read.
            using (var db = DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_LoadSelfMadePQBillIndex", sqlParameters,null,null,CommandType.StoredProcedure);
            }
            return dt;
        }

        /// <summary>
        /// SetQueryParams replaces the whole parameter object. The next Query reads the new one.
        /// </summary>
        public override void SetQueryParams(SelectSelfMadeQCBillPageParams queryParams)
        {
            this.queryParams = queryParams;
        }

        public override string reportName()
        {
            return "728";
        }

        public override string GetReportType()
        {
            return "bill";
        }
        /// <summary>
        /// GetType returns 1, which sets this index source apart from the detail source for the
        /// same report.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }
    }
}
