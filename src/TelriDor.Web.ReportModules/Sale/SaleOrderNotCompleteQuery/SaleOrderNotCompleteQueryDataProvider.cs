/*
 * Pages the unfinished sale order report through the stored procedure
 * Web_QuerySaleOrderNotComplete. SetQueryParams must be called first, because Query reads every
 * filter from queryParams. Query turns the row window and those filters into procedure parameters.
 * It keeps the page rows from the first result table and copies totals and the overall row count
 * from the second. AddSummaryItems maps those cached totals onto grid columns, and DoSum returns
 * the same cache, so both only reflect the most recent Query call.
 */
using System;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Sale.SaleOrderNotCompleteQuery
{
    /// <summary>
    /// 模块：未完成订单查询数据验证层
    /// </summary>
    [Serializable]
    public class SaleOrderNotCompleteQueryDataProvider : ReportSpDataSource<SaleOrderNotCompleteQueryPageParams>
    {
        public SaleOrderNotCompleteQueryDataProvider(SaleOrderNotCompleteQueryPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        public override void SetQueryParams(SaleOrderNotCompleteQueryPageParams argument)
        {
            queryParams = argument;
        }

        protected override System.Data.DataTable Query(int first, int count)
        {
            SqlDbParameters paramItems = new SqlDbParameters();
            // The operator is taken from the session rather than from queryParams, and @SID below
            // likewise comes from user settings, so neither can be set from the page parameters.
            paramItems.Add("@OperatorID", SessionManager.EID);
            paramItems.Add("@StartDate", queryParams.StartDate);
            paramItems.Add("@EndDate", queryParams.EndDate);
            paramItems.Add("@ReachStartDate", queryParams.ReachStartDate);
            paramItems.Add("@ReachEndDate", queryParams.ReachEndDate);
            paramItems.Add("@SID", UserInfoSetting.SID);
            // AsEmptyIfNull sends an empty string in place of a null filter, so unset filters
            // reach the procedure as empty values rather than nulls.
            paramItems.Add("@BID", queryParams.BID.AsEmptyIfNull());
            paramItems.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            paramItems.Add("@EID", queryParams.EID.AsEmptyIfNull());
            paramItems.Add("@KID", queryParams.KID.AsEmptyIfNull());
            paramItems.Add("@PID", queryParams.PID.AsEmptyIfNull());
            paramItems.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            paramItems.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            paramItems.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            paramItems.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            paramItems.Add("@AuditStatus", queryParams.AuditStatus.AsEmptyIfNull());
            paramItems.Add("@IsShowStock", queryParams.IsShowStock);
            paramItems.Add("@IncludeDraft", queryParams.IncludeDraft);
            paramItems.Add("@PtypeID", queryParams.PtypeID.AsEmptyIfNull());
            paramItems.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull()); 
            // A zero page size is raised to 1 so the page number division below cannot divide by
            // zero; the procedure then receives page first + 1 with size 1.
            if (count == 0)
            {
                count = 1;
            }
            // Converts the zero-based first row index to a one-based page number: first 20 and
            // count 10 give ceiling(21 / 10) = 3, and first 0 gives page 1.
            paramItems.Add("@PageNo", Math.Ceiling((decimal)((decimal)first + 1) / (decimal)count));
            paramItems.Add("@PageSize", count);

            DataTable[] dt;
            using (IDbContext db = DbContextFactory.Create())
            {
                // The procedure returns several tables: index 0 holds the current page of rows,
                // and row 0 of index 1 holds the sum_ totals and the overall count.
                dt = db.ExecuteProcedureEx("Web_QuerySaleOrderNotComplete", paramItems);
            }
            DataTable firstTable = dt[0];
            DataTable secondTable = dt[1];

            // Totals from an earlier query are cleared, so a query with an empty page leaves
            // sumData empty, which AddSummaryItems then treats as nothing to show.
            sumData.Clear();
            if (firstTable.Rows.Count > 0)
            {
                sumData.Add("sum_orderqty", secondTable.Rows[0]["sum_orderqty"]);
                sumData.Add("sum_reachqty", secondTable.Rows[0]["sum_reachqty"]);
                sumData.Add("sum_backqty", secondTable.Rows[0]["sum_backqty"]);
                sumData.Add("sum_ntotal", secondTable.Rows[0]["sum_ntotal"]);
                sumData.Add("sum_wfhqty", secondTable.Rows[0]["sum_wfhqty"]);
                sumData.Add("sum_factqty", secondTable.Rows[0]["sum_factqty"]);
                sumData.Add("sum_vqty", secondTable.Rows[0]["sum_vqty"]);

                // After the fixed totals, the base helper adds further sums from the same totals
                // table, driven by the user setting IsUseDefineTextSum.
                SumDataAdd(sumData, secondTable, true, true, UserConfigSetting.IsUseDefineTextSum);
            }

            // The pager gets the total count reported by the procedure, not the length of the
            // current page.
            SetItemCount(Convert.ToInt32(secondTable.Rows[0]["count"]));

            return firstTable;
        }


        /// <summary>
        /// Adds nothing when the last Query found no rows, since sumData is then empty; otherwise
        /// each sum_ key is shown under its column name without the prefix.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("orderqty", sumData["sum_orderqty"]);
                items.Add("reachqty", sumData["sum_reachqty"]);
                items.Add("ntotal", sumData["sum_ntotal"]);
                items.Add("wfhqty", sumData["sum_wfhqty"]);
                items.Add("factqty", sumData["sum_factqty"]);
                items.Add("vqty", sumData["sum_vqty"]);
                items.Add("backqty", sumData["sum_backqty"]); 
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        /// <summary>
        /// Returns the totals cached by the last Query without touching the database; the item
        /// count is read from rowCount under intRowCount, and is 0 when that entry is absent.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }


        public override string reportName()
        {
            return "未完成销售订单查询";
        }

    }

}
