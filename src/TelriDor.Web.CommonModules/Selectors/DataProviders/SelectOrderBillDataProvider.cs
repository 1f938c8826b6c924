/*
 * Backs an order-bill selector by turning a SelectOrderBillPageParam into named SQL parameters and
 * running the Web_SearchOrderIndex stored procedure, whose result comes back as a DataTable. The
 * page parameters are set at construction and can be swapped later through SetQueryParams. Each
 * later Query call then reads whatever queryParams holds at that moment. The report type is fixed
 * to "bill", and the report name is taken from the selected bill type.
 */
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    using Galbenia.Web.Script;
    using TelriDor.DbConnection;
    using TelriDor.Web.CommonModules.PageParam.Selectors;
    using TelriDor.Web.Core.DataProviderQuery;
    using System;
    using System.Data;

    [Serializable]
    public class SelectOrderBillDataProvider : ReportMemoryDataSource<SelectOrderBillPageParam>
    {
        /// <summary>
        /// The base class receives the session connection-string source together with the page
        /// parameters.
        /// </summary>
        public SelectOrderBillDataProvider(SelectOrderBillPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // Today's date as yyyy-MM-dd is the fallback for a null StartDate or EndDate, so when
            // both are null the two bounds are the same day string.
            string str = DateTime.Now.ToString("yyyy-MM-dd");
            parameters.Add("@intOperatorID", this.queryParams.OperatorId);
            parameters.Add("@oldBillType", this.queryParams.SourceBillType);
            parameters.Add("@intOrderState", this.queryParams.OrderState);
            parameters.Add("@intBillType", this.queryParams.OrderBillType);
            parameters.Add("@datStartDate", (this.queryParams.StartDate == null) ? str : this.queryParams.StartDate);
            parameters.Add("@datEndDate", (this.queryParams.EndDate == null) ? str : this.queryParams.EndDate);
            parameters.Add("@ReachDate", this.queryParams.ReachDate);
            parameters.Add("@IfAudit", this.queryParams.IfAudit);
            // Text filters go through AsEmptyIfNull, while flag and state values such as IfAudit
            // and IsUnDeposit are passed unchanged.
            parameters.Add("@PIDS", this.queryParams.PIDs.AsEmptyIfNull());
            parameters.Add("@SID", this.queryParams.SID.AsEmptyIfNull());
            parameters.Add("@DealBID", this.queryParams.DealBID.AsEmptyIfNull());
            parameters.Add("@BID", this.queryParams.BID.AsEmptyIfNull());
            parameters.Add("@DID", this.queryParams.DID.AsEmptyIfNull());
            parameters.Add("@EID", this.queryParams.EID.AsEmptyIfNull());
            parameters.Add("@CID", this.queryParams.Cid.AsEmptyIfNull());
            parameters.Add("@KID", this.queryParams.kid.AsEmptyIfNull());
            parameters.Add("@chvBillCode", this.queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@comment", this.queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@explain", this.queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@ARID", this.queryParams.ARID.AsEmptyIfNull());
            parameters.Add("@CheckEID", this.queryParams.CheckEID.AsEmptyIfNull());
            parameters.Add("@IsDepositUnpaid", this.queryParams.IsUnDeposit);
            parameters.Add("@remarks", this.queryParams.Remarks.AsEmptyIfNull());
            // A null or empty DiyConditon is sent as "", so the procedure gets the same value in
            // both cases.
            parameters.Add("@DiyConditon", this.queryParams.DiyConditon.IsNullOrEmpty() ? "" : this.queryParams.DiyConditon);
            // The using block disposes the context once the table has been returned.
            using (IDbContext context = base.DbContextFactory.Create())
            {
                // The parameter names above must match the procedure's own parameter names.
                return context.QueryDataTable("Web_SearchOrderIndex", parameters, null, null, CommandType.StoredProcedure, true);
            }
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }

        public override void SetQueryParams(SelectOrderBillPageParam queryParams)
        {
            // Only the stored reference changes here, so nothing is queried until Query is called
            // again.
            this.queryParams = queryParams;
        }

        public override string reportName()
        {
            // The name is OrderBillType passed through ToString, so it changes whenever the bill
            // type filter changes.
            return this.queryParams.OrderBillType.ToString();
        }
    }
}
