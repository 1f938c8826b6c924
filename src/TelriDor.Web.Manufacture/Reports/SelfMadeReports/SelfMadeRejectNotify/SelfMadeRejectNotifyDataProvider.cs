/*
 * Provides the data source for the production rejection notice report. The page passes a
 * SelfMadeRejectNotifyPageParams object, which SetQueryParams stores. Query then maps every filter
 * to a parameter of the stored procedure Web_SelfMade_RejectNotify and returns the resulting
 * table. The in-memory report base uses that table, together with the listed summary columns and
 * the report name.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeRejectNotify
{

    /// <summary>
    /// [Description("人工报表-生产拒收通知")]
    /// </summary>
    [Serializable]
    public class SelfMadeRejectNotifyDataProvider : ReportMemoryDataSource<SelfMadeRejectNotifyPageParams>
    {
        /// <summary>
        /// The connection string comes from the current session, and the page parameters are passed
        /// to the base source together with a true flag.
        /// </summary>
        public SelfMadeRejectNotifyDataProvider(SelfMadeRejectNotifyPageParams param) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, param, true) { }

        public override void SetQueryParams(SelfMadeRejectNotifyPageParams argument)
        {
            // Query reads queryParams, so these parameters must be set before the data is fetched.
            queryParams = argument;
        }
        protected override DataTable Query()
        {
            SqlDbParameters queryParam = new SqlDbParameters();
            // The operator id is taken from the session and not from the page parameters, so the
            // caller cannot choose it.
            queryParam.Add("@OperatorId", SessionManager.EID);
            queryParam.Add("@StartDate", queryParams.StartDate);
            queryParam.Add("@EndDate", queryParams.EndDate);
            // Each filter is passed as an empty string when it is unset, never as null, so the
            // procedure receives text for every parameter.
            queryParam.Add("@WID", queryParams.WID.AsEmptyIfNull());
            queryParam.Add("@EID", queryParams.EID.AsEmptyIfNull());
            queryParam.Add("@DID", queryParams.DID.AsEmptyIfNull());
            queryParam.Add("@PID", queryParams.PID.AsEmptyIfNull());
            queryParam.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            queryParam.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            queryParam.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());
            queryParam.Add("@SelfMadeRejectBillCode", queryParams.SelfMadeRejectBillCode.AsEmptyIfNull());
            queryParam.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            queryParam.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            queryParam.Add("@OrderBillCode", queryParams.OrderBillCode.AsEmptyIfNull());
            queryParam.Add("@SelfMadeTaskBillCode", queryParams.SelfMadeTaskBillCode.AsEmptyIfNull());
            queryParam.Add("@SelfMadePQSendBillCode", queryParams.SelfMadePQSendBillCode.AsEmptyIfNull());
            queryParam.Add("@SelfMadeQCBillCode", queryParams.SelfMadeQCBillCode.AsEmptyIfNull());
            queryParam.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());

            DataTable dt;
            using (IDbContext context = DbContextFactory.Create())
            {
                // The procedure runs with a 120-second command timeout, and the context is
                // disposed before the table is returned.
                dt = context.QueryDataTable("Web_SelfMade_RejectNotify", queryParam, null, 120, CommandType.StoredProcedure, true);
            }
            return dt;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // The report totals the qty and floatqty columns, so the procedure's result must
            // contain columns with these names.
            items.Add("qty");
            items.Add("floatqty");
        }

        public override string reportName()
        {
            return "生产拒收通知";
        }
    }

    /// <summary>
    /// Filter values bound from the report page, all kept as strings and mapped one-to-one onto the
    /// procedure parameters.
    /// </summary>
    [Serializable]
    public class SelfMadeRejectNotifyPageParams : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string WID { get; set; }
        public string EID { get; set; }
        public string DID { get; set; }
        public string PID { get; set; }
        public string PCID { get; set; }
        public string BrandID { get; set; }
        public string StockTypeID { get; set; }
        public string SelfMadeRejectBillCode { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string OrderBillCode { get; set; }
        public string SelfMadeTaskBillCode { get; set; }
        public string SelfMadePQSendBillCode { get; set; }
        public string SelfMadeQCBillCode { get; set; }
        public string Remarks { get; set; }
    }
}
