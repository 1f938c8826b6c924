/*
 * Fetches one page of purchase rows for a single sales order line from the
 * Web_QuerySaleOrderMadeTrack_Buy stored procedure and caches that page's column totals for the
 * report's summary row. Query fills the shared sumData field, and AddSummaryItems and DoSum read
 * the same field later, so the totals they show come from the most recent Query call.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;
using TelriDor;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SaleOrderMadeTrack
{
    [Serializable]
    public class SaleOrderMadeTrackBuyDataProvider : ReportSpDataSource<SaleOrderMadeTrackOtherPageParams>
    {
        public SaleOrderMadeTrackBuyDataProvider(SaleOrderMadeTrackOtherPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {

        }

        /// <summary>
        /// first is used as a zero-based row offset and count as the page size. The procedure
        /// returns two tables: the data rows, and a one-row table with the totals and the total row
        /// count.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters dbParams = new SqlDbParameters();
            DataTable[] tbs;
            using (var ctx = DbContextFactory.Create())
            {
                dbParams.Add("@OperatorId", SessionManager.EID);
                dbParams.Add("@BillNumberID", queryParams.BillNumberID);
                dbParams.Add("@ID", queryParams.ID);
                dbParams.Add("@PID", queryParams.PID);
                dbParams.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
                dbParams.Add("@IncludeWl", queryParams.IncludeWl);
                // A zero count would make the decimal division below throw, so it is raised to
                // one.
                if (count == 0)
                {
                    count = 1;
                }
                // Converts the row offset to a one-based page number. For example, first 20 and
                // count 10 give ceiling(21 / 10) = 3, and first 0 always gives page 1.
                dbParams.Add("@PageNo", Math.Ceiling((((decimal)(first)) + 1) / count));
                dbParams.Add("@PageSize", count);
                tbs = ctx.ExecuteProcedureEx("Web_QuerySaleOrderMadeTrack_Buy", dbParams, null, null, System.Data.CommandType.StoredProcedure, true);
            }
            var table = tbs[0];
            var tab2 = tbs[1];
            // Cleared before each query so that totals from an earlier page never survive a query
            // that returns no rows.
            sumData.Clear();
            #region 数据列统计
            // Totals are copied only when the page has rows. Otherwise sumData stays empty and
            // AddSummaryItems adds nothing.
            if (table.Rows.Count > 0)
            {
                sumData.Add("sum_qty", tab2.Rows[0]["sum_qty"]);
                sumData.Add("sum_ntotal", tab2.Rows[0]["sum_ntotal"]);
                sumData.Add("sum_ndiscounttotal", tab2.Rows[0]["sum_ndiscounttotal"]);
                sumData.Add("sum_ntaxtotal", tab2.Rows[0]["sum_ntaxtotal"]);
                sumData.Add("sum_buyqty", tab2.Rows[0]["sum_buyqty"]);
                sumData.Add("sum_buyntotal", tab2.Rows[0]["sum_buyntotal"]);
                sumData.Add("sum_buyndiscounttotal", tab2.Rows[0]["sum_buyndiscounttotal"]);
                sumData.Add("sum_buyntaxtotal", tab2.Rows[0]["sum_buyntaxtotal"]);
                base.SumDataAdd(sumData, tab2, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            #endregion
            // This runs even for an empty page, so the procedure must always return the second
            // table with at least one row holding count.
            SetItemCount(Convert.ToInt32(tab2.Rows[0]["count"]));
            return table;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                // Each total is published under its column name without the sum_ prefix, so
                // sum_buyqty becomes buyqty.
                items.Add("qty", sumData["sum_qty"]);
                items.Add("ntotal", sumData["sum_ntotal"]);
                items.Add("ndiscounttotal", sumData["sum_ndiscounttotal"]);
                items.Add("ntaxtotal", sumData["sum_ntaxtotal"]);
                items.Add("buyqty", sumData["sum_buyqty"]);
                items.Add("buyntotal", sumData["sum_buyntotal"]);
                items.Add("buyndiscounttotal", sumData["sum_buyndiscounttotal"]);
                items.Add("buyntaxtotal", sumData["sum_buyntaxtotal"]);
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        public override void SetQueryParams(SaleOrderMadeTrackOtherPageParams arguemnt)
        {
            queryParams = arguemnt;
        }

        public override string reportName()
        {
            return "销售订单生产情况跟踪-采购情况";
        }
    }
}
