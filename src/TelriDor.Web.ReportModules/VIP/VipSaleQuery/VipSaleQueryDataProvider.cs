/*
 * Paged data source for VIP sales statistics, backed by the Web_VipSale stored procedure. Query
 * builds filter parameters, reads a rows table and a totals table, caches quantity and amount
 * totals in sumData, and records the total row count. AddSummaryItems turns that cache into
 * summary items, and DoSum returns it.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core;
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace TelriDor.Web.ReportModules.VIP.VipSaleQuery
{
    [Serializable]
    public class VipSaleQueryDataProvider : ReportSpDataSource<VipSaleQueryPageParams>
    {
        public VipSaleQueryDataProvider(VipSaleQueryPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {

        }


        public override void SetQueryParams(VipSaleQueryPageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", queryParams.OperatorID);
            parameters.Add("@SID", queryParams.SID.AsEmptyIfNull());
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@VipCardID", queryParams.VipCardID.AsEmptyIfNull());
            parameters.Add("@BillType", queryParams.BillType.AsEmptyIfNull());
            parameters.Add("@EID", queryParams.EID.AsEmptyIfNull());
            parameters.Add("@DID", queryParams.DID.AsEmptyIfNull());
            parameters.Add("@PID", queryParams.PID.AsEmptyIfNull());
          // Zero is swapped for 1 only in the division, so @PageSize still receives 0. For
          // example, first 40 and count 20 gives ceiling(41/20) = 3.
          parameters.Add("@PageNo", Math.Ceiling((first + 1M) / (count == 0 ? 1 : count)));
            parameters.Add("@PageSize", count);

            DataTable table;
            DataTable tableSum;
            using (var dc = DbContextFactory.Create())
            {
                // The first result set holds the page's rows and the second holds the totals row,
                // which carries the count.
                var result = dc.ExecuteProcedureEx("Web_VipSale", parameters);
                table = result[0];
                tableSum = result[1];
            }
            //汇总
            sumData.Clear();
            if (table.Rows.Count > 0)
            {
                sumData.Add("sum_qty", tableSum.Rows[0]["sum_qty"]);
                sumData.Add("sum_total", tableSum.Rows[0]["sum_total"]);

                // Adds the further total columns from the totals row, using the same flags as the
                // matching AddSummaryItems call below.
                SumDataAdd(sumData, tableSum, true, true, UserConfigSetting.IsUseDefineTextSum);
            }

            // The total match count is read from the totals row even when the page is empty.
            SetItemCount(Convert.ToInt32(tableSum.Rows[0]["count"]));
            return table;
        }



        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {

            // If sumData is empty, because no rows were returned, no summary items are added.
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["sum_qty"]);
                items.Add("total", sumData["sum_total"]);
                AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount");
            return sumData;
        }

        public override string reportName()
        {
            return "会员销售统计";
        }
    }
}
