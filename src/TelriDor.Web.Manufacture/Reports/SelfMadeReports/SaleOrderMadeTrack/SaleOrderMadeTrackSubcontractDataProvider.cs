/*
 * Pages through the outsourced work for one sales order line, picked by bill key, line key and
 * product. Query turns the grid's row offset and page size into a page number and calls a stored
 * procedure. It takes detail rows from the first result set and totals plus the total row count
 * from the second, keeping the totals in the shared sumData. AddSummaryItems maps the totals it
 * receives onto grid columns. DoSum returns sumData as the last Query left it.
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
    /// <summary>
    /// Outsourced work detail for one sales order line.
    /// </summary>
    [Serializable]
    public class SaleOrderMadeTrackSubcontractDataProvider : ReportSpDataSource<SaleOrderMadeTrackOtherPageParams>
    {
        /// <summary>
        /// Passes true as the third base argument, as the buy and made providers do; the sale
        /// provider passes false.
        /// </summary>
        public SaleOrderMadeTrackSubcontractDataProvider(SaleOrderMadeTrackOtherPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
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
                // Unlike the sale provider, this one sends IncludeWl to its procedure.
                dbParams.Add("@IncludeWl", queryParams.IncludeWl);
                // Guards the page-number division against a zero page size.
                if (count == 0)
                {
                    count = 1;
                }
                // Example: first 20, count 20 gives ceiling(21/20) = 2.
                dbParams.Add("@PageNo", Math.Ceiling((((decimal)(first)) + 1) / count));
                dbParams.Add("@PageSize", count);
                tbs = ctx.ExecuteProcedureEx("Web_QuerySaleOrderMadeTrack_Subcontract", dbParams, null, null, System.Data.CommandType.StoredProcedure, true);
            }
            // The procedure must return detail rows and then a single totals row.
            var table = tbs[0];
            var tab2 = tbs[1];
            // sumData is instance state shared with DoSum. Clearing it first stops totals from an
            // earlier page from surviving when this page comes back empty.
            sumData.Clear();
            #region 数据列统计
            // Only a non-empty page fills totals; otherwise AddSummaryItems adds nothing.
            if (table.Rows.Count > 0)
            {
                sumData.Add("sum_qty", tab2.Rows[0]["sum_qty"]);
                sumData.Add("sum_reachqty", tab2.Rows[0]["sum_reachqty"]);
                sumData.Add("sum_ntotal", tab2.Rows[0]["sum_ntotal"]);
                sumData.Add("sum_ntaxtotal", tab2.Rows[0]["sum_ntaxtotal"]);
                base.SumDataAdd(sumData, tab2, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            #endregion
            // Reads "count" even for an empty page, so that row must always exist.
            SetItemCount(Convert.ToInt32(tab2.Rows[0]["count"]));
            return table;
        }

        /// <summary>
        /// Keys must match those added in Query.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["sum_qty"]);
                items.Add("reachqty", sumData["sum_reachqty"]);
                items.Add("ntotal", sumData["sum_ntotal"]);
                items.Add("ntaxtotal", sumData["sum_ntaxtotal"]);
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // When rowCount has no "intRowCount" entry, the default argument gives zero.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        public override void SetQueryParams(SaleOrderMadeTrackOtherPageParams arguemnt)
        {
            // Replaces the whole parameter object; the next Query reads every filter from it.
            queryParams = arguemnt;
        }

        public override string reportName()
        {
            return "销售订单生产情况跟踪-委外情况";
        }
    }
}
