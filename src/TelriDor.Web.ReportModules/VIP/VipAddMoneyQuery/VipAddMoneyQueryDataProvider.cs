/*
 * Pages the VipAddMoneyQuery report through the Web_VipAddMoneyQuery procedure. Query turns the
 * requested row window into a page number and size, then reads the page's rows from the first
 * result set. It takes the totals and the row count from the second result set and caches the
 * totals in sumData. AddSummaryItems and DoSum serve those cached totals without another database
 * call.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using TelriDor.DbConnection;
using JalviTec.ORM;
using System.Data;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.VIP.VipAddMoneyQuery
{
    /// <summary>
    /// 数据源
    /// </summary>
    [Serializable]
    public class VipAddMoneyQueryDataProvider: ReportSpDataSource<VipAddMoneyQueryPageParams>
    {
        public VipAddMoneyQueryDataProvider(VipAddMoneyQueryPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {

        }

        public override void SetQueryParams(VipAddMoneyQueryPageParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {

            SqlDbParameters parameters = new SqlDbParameters();

            parameters.Add("@OperatorID", this.queryParams.OperatorID);
            parameters.Add("@StartDate", queryParams.StartDate); ;
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@VipCardID", queryParams.VipCardID.AsEmptyIfNull() );
            parameters.Add("@TypeID", queryParams.VipCardTypeID);
            parameters.Add("@SID",queryParams.SID.AsEmptyIfNull());
            parameters.Add("@EID",queryParams.EID.AsEmptyIfNull());
            // A count of 0 becomes 1 so the division cannot be by zero. Adding decimal.One makes
            // the division decimal: first 20 and count 10 give ceiling(21/10) = page 3, whereas
            // integer division would give 2.
            count = count == 0 ? 1 : count;
            parameters.Add("@PageNo",Math.Ceiling((first + decimal.One) / count));
            parameters.Add("@PageSize", count);
           

            DataTable[] dt = null;

            using (IDbContext context = this.DbContextFactory.Create())
            {
                dt = context.ExecuteProcedureEx("Web_VipAddMoneyQuery", parameters);
            }

            // The procedure must return at least two result sets, and the second needs a row with
            // sum_totalinmoney, sum_preferencemoney, sum_chargemoney and count columns; otherwise
            // the lookups below throw.
            DataTable dtResult = dt[0];
            DataTable sumDtTable = dt[1];

            // Cleared first so totals from an earlier request do not remain.
            sumData.Clear();
            sumData.Add("sum_totalinmoney", sumDtTable.Rows[0]["sum_totalinmoney"]);
            sumData.Add("sum_preferencemoney", sumDtTable.Rows[0]["sum_preferencemoney"]);
            sumData.Add("sum_chargemoney", sumDtTable.Rows[0]["sum_chargemoney"]);

            SumDataAdd(this.sumData, sumDtTable, true, true, UserConfigSetting.IsUseDefineTextSum);
           
            // The total row count comes from the summary row, not from dtResult, which holds only
            // the current page.
            SetItemCount(Convert.ToInt32(sumDtTable.Rows[0]["count"]));

            return dtResult;


        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // When sumData is empty, as before any Query has filled it, no summary items are
            // added.
            if (sumData.Count > 0)
            {
                items.Add("totalinmoney", sumData["sum_totalinmoney"]);
                items.Add("preferencemoney", sumData["sum_preferencemoney"]);
                items.Add("chargemoney", sumData["sum_chargemoney"]);

                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }
        /// <summary>
        /// Returns the totals cached by Query; the item count is read from rowCount's intRowCount
        /// entry, or 0 if it is absent.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

      

        public override string reportName()
        {
            return "会员充值查询";
        }

    }
}
