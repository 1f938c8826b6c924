/*
 * Paged data source for a VIP business detail report, backed by the Web_VipBusinessDetail stored
 * procedure. Query maps the page filters to procedure parameters and turns the grid offset into a
 * page number. It reads two result sets, one for the rows and one for the totals, caches the
 * totals in sumData and records the total row count. AddSummaryItems and DoSum both read that
 * cache, so a Query must run before either of them can report totals.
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

namespace TelriDor.Web.ReportModules.VIP.VipBusinessDetail
{
    [Serializable]
    public class VipBusinessDetailDataProvider : ReportSpDataSource<VipBusinessDetailPageParams>
    {
        public VipBusinessDetailDataProvider(VipBusinessDetailPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {

        }


        public override void SetQueryParams(VipBusinessDetailPageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", queryParams.OperatorID);
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@VipCardID", queryParams.VipCardID.AsEmptyIfNull());
            parameters.Add("@TypeID", queryParams.VipCardTypeid);
            parameters.Add("@SID", queryParams.SID.AsEmptyIfNull());
            parameters.Add("@BillType", queryParams.BillType.AsEmptyIfNull());
            parameters.Add("@EID", queryParams.EID.AsEmptyIfNull());
            // A count of zero is replaced by 1 to avoid dividing by zero, and the 1 is also sent
            // as @PageSize.
            count = count == 0 ? 1 : count;
            // Converts the zero-based first row into a one-based page number. For example, first
            // 20 and count 10 gives ceiling(21/10) = 3.
            parameters.Add("@PageNo", Math.Ceiling((first + 1M) / count));
            parameters.Add("@PageSize", count);

            DataTable table;
            DataTable tableSum;
            using (var dc = DbContextFactory.Create())
            {
                // The first result set holds the page's rows and the second holds a single totals
                // row. The indexing relies on the procedure returning both.
                var result = dc.ExecuteProcedureEx("Web_VipBusinessDetail", parameters);
                table = result[0];
                tableSum = result[1];
            }
            //汇总
            sumData.Clear();
            if (table.Rows.Count > 0)
            {
                sumData.Add("sum_totalinmoney", tableSum.Rows[0]["sum_totalinmoney"]);
                sumData.Add("sum_preferencemoney", tableSum.Rows[0]["sum_preferencemoney"]);
                sumData.Add("sum_chargemoney", tableSum.Rows[0]["sum_chargemoney"]);
                sumData.Add("sum_totalmoney", tableSum.Rows[0]["sum_totalmoney"]);

                // Adds any further total columns from the totals row to sumData, as controlled by
                // the user's custom-text setting.
                SumDataAdd(sumData, tableSum, true, false, UserConfigSetting.IsUseDefineTextSum);
            }

            // The count column of the totals row holds the total number of matches across all
            // pages. It is read even when this page has no rows, so the totals row must always be
            // present.
            SetItemCount(Convert.ToInt32(tableSum.Rows[0]["count"]));
            return table;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // If sumData is empty, because no rows were returned, no summary items are added.
            if (sumData.Count > 0)
            {
                items.Add("totalinmoney", sumData["sum_totalinmoney"]);
                items.Add("preferencemoney", sumData["sum_preferencemoney"]);
                items.Add("chargemoney", sumData["sum_chargemoney"]);
                items.Add("totalmoney", sumData["sum_totalmoney"]);
                // Adds the same extra totals that SumDataAdd placed in sumData, using matching
                // flags.
                AddSummaryItems(items, sumData, true, false, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count comes from the base rowCount object, not from sumData.
            itemCount = rowCount.GetValue<int>("intRowCount");
            return sumData;
        }

        public override string reportName()
        {
            return "会员业务明细查询";
        }
    }
}
