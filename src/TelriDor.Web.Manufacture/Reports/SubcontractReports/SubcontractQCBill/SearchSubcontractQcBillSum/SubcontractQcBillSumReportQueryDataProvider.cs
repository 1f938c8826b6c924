/*
 * Backs the subcontract QC summary report. Its in-memory source normalizes the posted dates, sends
 * the filters to the summary stored procedure, and totals the quantity columns. When no statistics
 * mode is chosen, it returns an empty table without touching the database.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractQCBill.SearchSubcontractQcBillSum
{
    [Serializable]
    public class SubcontractQcBillSumReportQueryDataProvider
        : MemoryDataProviderBase<SubcontractQcBillSumReportPageParam>
    {
        /// <summary>
        /// The first query is skipped or run according to IsSkipFirstSearch on the parameters.
        /// </summary>
        public SubcontractQcBillSumReportQueryDataProvider(SubcontractQcBillSumReportPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }

        protected override DataTable Query()
        {
            // A statistics mode below 1, such as the value 0, returns an empty DataTable without
            // opening a database context, so the grid shows no rows.
            if (queryParams.PQStatistics < 1) return new DataTable();
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@BillType", queryParams.BillType);
            parameters.Add("@BillDateEnd", queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
            parameters.Add("@BillDateStart", queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
            parameters.Add("@DealBids", queryParams.DealBids.IsNullOrEmpty() ? "" : queryParams.DealBids);
            parameters.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            parameters.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            parameters.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            parameters.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);
            parameters.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            parameters.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);
            // As in the detail report, @SIDs is filled from the integer SID property.
            parameters.Add("@SIDs", queryParams.SID);
            parameters.Add("@PQStatistics", queryParams.PQStatistics);
            parameters.Add("@PQType", queryParams.PQType);
            parameters.Add("@MaxPassRate", queryParams.MaxPassRate);
            parameters.Add("@MinPassRate", queryParams.MinPassRate);
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dc.QueryDataTable("Web_SubcontractQcBillSumReport",
                    parameters, null, null, System.Data.CommandType.StoredProcedure, true);
            }
        }

        /// <summary>
        /// A null argument keeps the current parameters. Otherwise the new object replaces them,
        /// and each non-empty date is reduced to yyyy-MM-dd; an unparseable date throws.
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
        /// Totals the sent and inspected quantities and the qualified and failed inspected
        /// quantities, each in whole and float form. Unlike the detail sources, it adds no base
        /// summary items.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("pqqty");            
            items.Add("pqfloatqty");            
            items.Add("pcqty");            
            items.Add("pcfloatqty");            
            items.Add("pcqualifiedqty");            
            items.Add("pcqualifiedfloatqty");            
            items.Add("pcfailqty");            
            items.Add("pcfailfloatqty");            
        }
    }
}
