/*
 * Supplies the purchase reject notification report by running the Web_Buy_RejectNotify stored
 * procedure and returning its table to the ReportMemoryDataSource base. Query reads the date
 * range, the transfer option and a set of string filters from the current parameters, and takes
 * the operator id from the session. SetQueryParams replaces those parameters for later queries.
 */
using System;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;

namespace TelriDor.Web.ReportModules.Buy.BuyRejectNotify
{
    [Serializable]
    public class BuyRejectNotifyDataProvider : ReportMemoryDataSource<BuyRejectNotifyPageParams>
    {
        /// <summary>
        /// The third base argument is fixed to true here, while the other providers pass the page's
        /// IsSkipFirstSearch value.
        /// </summary>
        public BuyRejectNotifyDataProvider(BuyRejectNotifyPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        public override void SetQueryParams(BuyRejectNotifyPageParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            // Start and end dates are passed as raw strings, while every other string filter goes
            // through AsEmptyIfNull.
            parameters.Add("@StartDate", this.queryParams.StartDate);
            parameters.Add("@EndDate", this.queryParams.EndDate);
            parameters.Add("@DealBID", this.queryParams.DealBID.AsEmptyIfNull());
            parameters.Add("@EID", this.queryParams.EID.AsEmptyIfNull());
            parameters.Add("@DID", this.queryParams.DID.AsEmptyIfNull());
            parameters.Add("@PID", this.queryParams.PID.AsEmptyIfNull());
            parameters.Add("@PCID", this.queryParams.PCID.AsEmptyIfNull());
            parameters.Add("@BrandID", this.queryParams.BrandID.AsEmptyIfNull());
            parameters.Add("@StockTypeID", this.queryParams.StockTypeID.AsEmptyIfNull());
            parameters.Add("@BuyRejectBillCode", this.queryParams.BuyRejectBillCode.AsEmptyIfNull());
            parameters.Add("@Explain", this.queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@Comment", this.queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@BuyOrderBillCode", this.queryParams.BuyOrderBillCode.AsEmptyIfNull());
            parameters.Add("@BuyPQSendBillCode", this.queryParams.BuyPQSendBillCode.AsEmptyIfNull());
            parameters.Add("@BuyQCBillCode", this.queryParams.BuyQCBillCode.AsEmptyIfNull());
            parameters.Add("@Remarks", this.queryParams.Remarks.AsEmptyIfNull());
            // TransferOp is an int and is sent unchanged.
            parameters.Add("@TransferOp", this.queryParams.TransferOp);

            // This provider creates its context from DbContextFactory rather than resolving
            // IDbContextFactory through IocInstance as the others do.
            using (var context = DbContextFactory.Create())
            {
                // This call sets commandTimeout to 120, while the other providers leave the
                // timeout at its default.
                return context.QueryDataTable("Web_Buy_RejectNotify", parameters, commandType: CommandType.StoredProcedure, commandTimeout: 120);
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Only two columns are registered, and base.AddSummaryItems is not called, unlike the
            // other providers in this module.
            items.Add("qty");
            items.Add("floatqty");
        }

        public override string reportName()
        {
            return "采购拒收通知";
        }
    }
}
