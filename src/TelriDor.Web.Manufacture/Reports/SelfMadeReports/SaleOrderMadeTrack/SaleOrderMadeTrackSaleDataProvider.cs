/*
 * Returns one page of sales rows for a single sales order line from
 * Web_QuerySaleOrderMadeTrack_Sale, together with totals of quantity, amounts and back quantity.
 * Query clears sumData and refills it from the procedure's second result set. AddSummaryItems and
 * DoSum then expose that cached state, so they must be called after Query.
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
    public class SaleOrderMadeTrackSaleDataProvider : ReportSpDataSource<SaleOrderMadeTrackOtherPageParams>
    {
        /// <summary>
        /// Unlike the other tracking providers, this one passes false as the last base constructor
        /// argument.
        /// </summary>
        public SaleOrderMadeTrackSaleDataProvider(SaleOrderMadeTrackOtherPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, false)
        {

        }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters dbParams = new SqlDbParameters();
            DataTable[] tbs;
            using (var ctx = DbContextFactory.Create())
            {
                dbParams.Add("@OperatorID", SessionManager.EID);
                dbParams.Add("@BillNumberID", queryParams.BillNumberID);
                dbParams.Add("@ID", queryParams.ID);
                dbParams.Add("@PID", queryParams.PID);
                dbParams.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
                // Keeps the division below from dividing by zero when the page size is 0.
                if (count == 0)
                {
                    count = 1;
                }
                // Converts the row offset to a one-based page number. For example, first 30 and
                // count 15 give ceiling(31 / 15) = 3.
                dbParams.Add("@PageNo", Math.Ceiling((((decimal)(first)) + 1) / count));
                dbParams.Add("@PageSize", count);
                tbs = ctx.ExecuteProcedureEx("Web_QuerySaleOrderMadeTrack_Sale", dbParams, null, null, System.Data.CommandType.StoredProcedure, true);
            }
            var table = tbs[0];
            var tab2 = tbs[1];
            sumData.Clear();
            #region 数据列统计
            // Five totals are taken from the first row of the second table, and only when the page
            // has rows.
            if (table.Rows.Count > 0)
            {
                sumData.Add("sum_qty", tab2.Rows[0]["sum_qty"]);
                sumData.Add("sum_ntotal", tab2.Rows[0]["sum_ntotal"]);
                sumData.Add("sum_ndiscounttotal", tab2.Rows[0]["sum_ndiscounttotal"]);
                sumData.Add("sum_ntaxtotal", tab2.Rows[0]["sum_ntaxtotal"]);
                sumData.Add("sum_backqty", tab2.Rows[0]["sum_backqty"]);
                base.SumDataAdd(sumData, tab2, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            #endregion
            // The count read here requires the second table to have at least one row, even for an
            // empty page.
            SetItemCount(Convert.ToInt32(tab2.Rows[0]["count"]));
            return table;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                // Totals are published under column names without the sum_ prefix, for example
                // sum_backqty as backqty.
                items.Add("qty", sumData["sum_qty"]);
                items.Add("ntotal", sumData["sum_ntotal"]);
                items.Add("ndiscounttotal", sumData["sum_ndiscounttotal"]);
                items.Add("ntaxtotal", sumData["sum_ntaxtotal"]);
                items.Add("backqty", sumData["sum_backqty"]);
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
            return "销售订单生产情况跟踪-销售情况";
        }
    }
}
