/*
 * Runs the subcontract QC summary search and tells the grid which columns to sum and total.
 * SetQueryParams takes the page parameters and normalizes their dates. Query then maps them to the
 * parameters of the DBA.Web_SearchSubcontractQuaCheoutList procedure, on a context that lives only
 * for that call. AddSummaryItems and AddTotalColItems name the columns to aggregate and then defer
 * to the base class with the user's custom-text-sum setting.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractQCBill.SearchSubcontractQcBillSum;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractQCBill.SearchSubcontractQcBillSum
{
    [Serializable]
    public class
        SubcontractQcBillSumReportQueryDataProvider : ReportMemoryDataSource<SubcontractQcBillSumReportPageParam>
    {
        /// <summary>
        /// Uses the session connection string and passes IsSkipFirstSearch from the parameters to
        /// the base class.
        /// </summary>
        public SubcontractQcBillSumReportQueryDataProvider(
            SubcontractQcBillSumReportPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }

        /// <summary>
        /// The operator comes from SessionManager.OperatorID, not from the parameters' OperatorID.
        /// Each string filter that is null or empty is sent as an empty string so that the
        /// procedure always gets a value.
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.OperatorID);
            parameters.Add("@BillType", queryParams.BillType);
            parameters.Add("@BillCode", StringExtensions.IsNullOrEmpty(queryParams.BillCode) ? "" : queryParams.BillCode);
            parameters.Add("@OrderBillCode",
                StringExtensions.IsNullOrEmpty(queryParams.OrderBillCode) ? "" : queryParams.OrderBillCode);
            parameters.Add("@PQSendBillCode",
                StringExtensions.IsNullOrEmpty(queryParams.PQSendBillCode) ? "" : queryParams.PQSendBillCode);
            parameters.Add("@DealBids", StringExtensions.IsNullOrEmpty(queryParams.DealBids) ? "" : queryParams.DealBids);
            parameters.Add("@StockTypeIDs",
                StringExtensions.IsNullOrEmpty(queryParams.StockTypeIds) ? "" : queryParams.StockTypeIds);
            parameters.Add("@EIDs", StringExtensions.IsNullOrEmpty(queryParams.EIDs) ? "" : queryParams.EIDs);
            parameters.Add("@DIDs", StringExtensions.IsNullOrEmpty(queryParams.DIDs) ? "" : queryParams.DIDs);
            parameters.Add("@PIDs", StringExtensions.IsNullOrEmpty(queryParams.PIDs) ? "" : queryParams.PIDs);
            parameters.Add("@BrandIDs", StringExtensions.IsNullOrEmpty(queryParams.BrandIDs) ? "" : queryParams.BrandIDs);
            parameters.Add("@PTypeIDs", StringExtensions.IsNullOrEmpty(queryParams.PTypeIDs) ? "" : queryParams.PTypeIDs);
            parameters.Add("@BillDateEnd", StringExtensions.IsNullOrEmpty(queryParams.EndDate) ? "" : queryParams.EndDate);
            parameters.Add("@BillDateStart", StringExtensions.IsNullOrEmpty(queryParams.StartDate) ? "" : queryParams.StartDate);
            // The integer SID goes out as @SIDs.
            parameters.Add("@SIDs", queryParams.SID);
            parameters.Add("@Comment", StringExtensions.IsNullOrEmpty(queryParams.Comment) ? "" : queryParams.Comment);
            parameters.Add("@Explain", StringExtensions.IsNullOrEmpty(queryParams.Explain) ? "" : queryParams.Explain);
            // The nullable pass-rate bounds are added without any defaulting, unlike the string
            // filters.
            parameters.Add("@MaxPassRate", queryParams.MaxPassRate);
            parameters.Add("@MinPassRate", queryParams.MinPassRate);
            // PQType and PQStatistics are ints and go through unchanged, 0 when the client leaves
            // them unset.
            parameters.Add("@PQType", queryParams.PQType);
            parameters.Add("@PQStatistics", queryParams.PQStatistics);
            // A new context is created for this query and disposed after the table is read.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return dbContext.QueryDataTable("DBA.Web_SearchSubcontractQuaCheoutList", parameters);
            }
        }

        /// <summary>
        /// A null argument keeps the current parameters. Otherwise non-empty dates are parsed with
        /// Convert.ToDateTime and rewritten as yyyy-MM-dd, which drops any time part and throws
        /// FormatException for text that cannot be parsed.
        /// </summary>
        public override void SetQueryParams(SubcontractQcBillSumReportPageParam argument)
        {
            if (argument == null)
            {
                return;
            }

            queryParams = argument;

            if (!string.IsNullOrEmpty(queryParams.StartDate))
            {
                queryParams.StartDate = Convert.ToDateTime(queryParams.StartDate).ToString("yyyy-MM-dd");
            }

            if (!string.IsNullOrEmpty(queryParams.EndDate))
            {
                queryParams.EndDate = Convert.ToDateTime(queryParams.EndDate).ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// Lists the columns the summary row covers, including the numerator, denominator and rate
        /// columns. The base call adds the user's custom-text-sum setting.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("totalqty");
            items.Add("pqreachqty");
            items.Add("pqnumerator");
            items.Add("pqdenominator");
            items.Add("passrate");
            items.Add("maxpassrate");
            items.Add("minpassrate");
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// nprice and nmoney are registered through the total-column collection, separately from
        /// the summary items above.
        /// </summary>
        public override void AddTotalColItems(TotalColItemCollection colItems)
        {
            colItems.Add("nprice");
            colItems.Add("nmoney");
            base.AddTotalColItems(colItems, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// Same text as the page title in SearchSubcontractQcBillSum.GetPageInfo.
        /// </summary>
        public override string reportName()
        {
            return "委外质检汇总表";
        }
    }
}
