/*
 * Fetches one page of purchase-request rows for the sales-order production tracking report through
 * a stored procedure that returns a rows table and a totals table. Query builds the parameters,
 * turns the row offset into a page number, copies the totals into sumData and records the overall
 * row count. AddSummaryItems later maps those totals onto grid footer columns, and DoSum hands
 * sumData back.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SaleOrderMadeTrack
{
    #region 请购情况
    [Serializable]
    public class SaleOrderMadeTrackBuyRequestDataProvider : ReportSpDataSource<SaleOrderMadeTrackOtherPageParams>
    {
        public SaleOrderMadeTrackBuyRequestDataProvider(SaleOrderMadeTrackOtherPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        #region 方法
        /// <summary>
        /// first is a zero-based row offset and count is the page size. For example, first 40 and
        /// count 20 give PageNo ceil(41/20) = 3.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            var dbp = new SqlDbParameters()
                .Add("@OperatorId", SessionManager.EID)
                .Add("@BillNumberID", queryParams.BillNumberID)
                .Add("@ID", queryParams.ID)
                .Add("@PID", queryParams.PID)
                .Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull())
                  ;

            dbp.Add("@IncludeWl", queryParams.IncludeWl);
            // A page size of zero is raised to 1 so the page-number division never divides by
            // zero.
            if (count == 0)
                count = 1;
            //分页参数Start
            dbp.Add("@PageNo", Math.Ceiling((decimal)(first + 1) / (decimal)count));
            dbp.Add("@PageSize", count);


            DataTable[] dt;
            DataTable Data;
            DataTable Allsum;
            using (var db = DbContextFactory.Create())
            {
                // The code reads two result tables: index 0 holds the page rows, and index 1 holds
                // the totals and the overall count.
                dt = db.ExecuteProcedureEx("Web_QuerySaleOrderMadeTrack_BuyRequest", dbp);                
            }
            Data = dt[0];
            Allsum = dt[1];

            // Cleared on every call so totals from an earlier query do not carry over. When the
            // page has no rows, sumData stays empty.
            this.sumData.Clear();
            if (Data.Rows.Count > 0)
            {
                sumData.Add("sum_qty", Allsum.Rows[0]["sum_qty"]);
                sumData.Add("sum_total", Allsum.Rows[0]["sum_total"]);
                sumData.Add("sum_discounttotal", Allsum.Rows[0]["sum_discounttotal"]);
                sumData.Add("sum_taxmoney", Allsum.Rows[0]["sum_taxmoney"]);
                sumData.Add("sum_taxtotal", Allsum.Rows[0]["sum_taxtotal"]);
                sumData.Add("sum_orderqty", Allsum.Rows[0]["sum_orderqty"]);
                sumData.Add("sum_ordertaxtotal", Allsum.Rows[0]["sum_ordertaxtotal"]);
                sumData.Add("sum_reachqty", Allsum.Rows[0]["sum_reachqty"]);
                sumData.Add("sum_reachtaxtotal", Allsum.Rows[0]["sum_reachtaxtotal"]);
                sumData.Add("sum_backqty", Allsum.Rows[0]["sum_backqty"]);
                sumData.Add("sum_backtaxtotal", Allsum.Rows[0]["sum_backtaxtotal"]);
                sumData.Add("sum_notreachqty", Allsum.Rows[0]["sum_notreachqty"]);
                // After the fixed totals, Allsum and the IsUseDefineTextSum setting are passed to
                // the base helper for any further sums.
                base.SumDataAdd(sumData, Allsum, true, true, UserConfigSetting.IsUseDefineTextSum);
            }

            // The total row count comes from Allsum's count column, and it is read even when the
            // page itself is empty.
            SetItemCount(Convert.ToInt32(Allsum.Rows[0]["count"]));
            return Data;
        }

        /// <summary>
        /// Adds nothing when sumData is empty, so an empty result leaves these footer cells unset.
        /// Otherwise each sum_ key maps to the column with the same name minus the prefix.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["sum_qty"]);
                items.Add("total", sumData["sum_total"]);
                items.Add("discounttotal", sumData["sum_discounttotal"]);
                items.Add("taxmoney", sumData["sum_taxmoney"]);
                items.Add("taxtotal", sumData["sum_taxtotal"]);
                items.Add("orderqty", sumData["sum_orderqty"]);
                items.Add("ordertaxtotal", sumData["sum_ordertaxtotal"]);
                items.Add("reachqty", sumData["sum_reachqty"]);
                items.Add("reachtaxtotal", sumData["sum_reachtaxtotal"]);
                items.Add("backqty", sumData["sum_backqty"]);
                items.Add("backtaxtotal", sumData["sum_backtaxtotal"]);
                items.Add("notreachqty", sumData["sum_notreachqty"]);
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }
        /// <summary>
        /// The item count comes from rowCount's intRowCount value, defaulting to 0, not from the
        /// count read in Query.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }

        public override void SetQueryParams(SaleOrderMadeTrackOtherPageParams arguemnt)
        {
            this.queryParams = arguemnt;
        }
        #endregion
        public override string reportName()
        {
            return "销售订单生产情况跟踪-请购情况";
        }
    }
    #endregion
}
