/*
 * Loads batch-level stock rows for one material into memory by calling a stored procedure with
 * warehouse, item, batch, date, zero-quantity and supplier filters. It registers three columns for
 * summing.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.StockBatch
{
    [Serializable]
    public class WorkShopStockBatchDataProvider : MemoryDataProviderBase<WorkShopStockBatchPageParams>
    {
        public WorkShopStockBatchDataProvider(WorkShopStockBatchPageParams pageparam)
            : base(DbConnection.ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            this.IsFirstSkipQuery = false;
        }

        /// <summary>
        /// Unlike the line provider, this does not assign the argument to queryParams.
        /// </summary>
        public override void SetQueryParams(WorkShopStockBatchPageParams argument)
        {
        }

        protected override DataTable Query()
        {
            var dbParams = new DbConnection.SqlDbParameters();

            dbParams.Add("@OperatorId", queryParams.OperatorId);
            dbParams.Add("@WID", queryParams.WID);
            // Only ItemID, GoodsNumber and SearchDate go through AsEmptyTrimIfNull. WID and SID
            // are passed as they are.
            dbParams.Add("@ItemID", queryParams.ItemID.AsEmptyTrimIfNull());
            dbParams.Add("@GoodsNumber", queryParams.GoodsNumber.AsEmptyTrimIfNull());
            // The material's int PID is sent under the @parid parameter name.
            dbParams.Add("@parid", queryParams.PID);

            dbParams.Add("@SearchDate", queryParams.SearchDate.AsEmptyTrimIfNull());
            // An int flag that the page params set to 1 by default.
            dbParams.Add("@IsShowQtyZero", queryParams.IsShowQtyZero);
            dbParams.Add("@SID",queryParams.SID);

            DataTable result = null;

            using (var dbContext = DbContextFactory.Create())
            {
                result = dbContext.QueryDataTable("Web_WorkShopStockGoodsOrder", dbParams, commandType: CommandType.StoredProcedure);
            }

            return result;

        }

        /// <summary>
        /// Registers only column names with no values, unlike the line report, which passes totals
        /// from its procedure's outputs.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Clear();

            items.Add("qty");
            items.Add("costtotal");
            items.Add("floatqty");
        }
    }
}
