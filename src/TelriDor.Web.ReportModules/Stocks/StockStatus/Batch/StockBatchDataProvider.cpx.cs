/*
 * Loads batch-level stock rows for one filter set and returns the whole result as one DataTable,
 * registering qty, costtotal and floatqty as the columns to total. The filters held in queryParams
 * are passed to the Web_StockGoodsOrder stored procedure.
 */
using System;

using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.ReportModules.Common;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Batch
{
    [Serializable]
    public class StockBatchDataProvider : MemoryDataProviderBase<StockBatchPageParam>
    {
        public StockBatchDataProvider(StockBatchPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            // Set to false here, whereas the detail provider sets this flag to true only when no
            // goods id is given.
            IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(StockBatchPageParam argument)
        {

        }
        protected override DataTable Query()
        {
            var p = new SqlDbParameters();
            p.Add("@OperatorId", queryParams.OperatorId);
            p.Add("@KID", queryParams.KID);
            p.Add("@parid", queryParams.PID);
            p.Add("@SID", queryParams.SID);
            p.Add("@DisplayStop", queryParams.DisplayStop);
            p.Add("@ItemID", queryParams.ItemID.AsEmptyTrimIfNull());
            p.Add("@GoodsNumber", queryParams.GoodsNumber.AsEmptyTrimIfNull());
            p.Add("@SearchDate", queryParams.SearchDate.AsEmptyTrimIfNull());
            p.Add("@IsShowQtyZero", queryParams.IsShowQtyZero);
            DataTable dataTable = null;
            using (var ctx = DbContextFactory.Create())
            {
                dataTable = ctx.QueryDataTable("Web_StockGoodsOrder", p, commandType: CommandType.StoredProcedure);
            }
            return dataTable;
        }

        /// <summary>
        /// Clear runs first so that repeated calls leave exactly these three column names and never
        /// add duplicates.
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
