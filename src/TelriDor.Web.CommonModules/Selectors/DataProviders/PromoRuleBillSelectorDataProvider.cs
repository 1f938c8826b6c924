/*
 * Lists promotion bills one page at a time through Web_LoadPromotionIndex. The results are
 * filtered by bill code, name, bill and execution status, comment, maker, promotion type and three
 * date ranges. SetQueryParams swaps in the whole parameter object, and Query reads it to build the
 * call. The total for the pager comes back through an output parameter after the procedure runs.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using System.Web;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 通用单据选择器-现金折让促销单 数据源
    /// </summary>
    [Serializable]
    public class PromoRuleBillSelectorDataProvider : SelectorSpDataProviderBase<PromoRuleBillSelectorPageParam>
    {
        public PromoRuleBillSelectorDataProvider(PromoRuleBillSelectorPageParam queryParams) : base(queryParams) { }

        /// <summary>
        /// first is a zero-based row offset and count is the page size.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            // 参数
            var paras = new SqlDbParameters();
            paras.Add("@OperatorID", queryParams.OperatorId);
            paras.Add("@BillCode", queryParams.BillCode);
            paras.Add("@FullName", queryParams.FullName);
            paras.Add("@BillStatus", queryParams.BillStatus);
            paras.Add("@ExecStatus", queryParams.ExecStatus);
            paras.Add("@Comment", queryParams.Comment);
            paras.Add("@EStartDate", queryParams.EStartDate);
            paras.Add("@EEndDate", queryParams.EEndDate);
            paras.Add("@CreateStartDate", queryParams.CreateStartDate);
            paras.Add("@CreateEndDate", queryParams.CreateEndDate);
            paras.Add("@BStartDate", queryParams.BStartDate);
            paras.Add("@BEndDate", queryParams.BEndDate);
            paras.Add("@Maker", queryParams.Maker);
            paras.Add("@PromotionType", queryParams.PromotionType);
            // Uses the same offset-to-page mapping as the other selectors: first 0 with count 10
            // gives page 1, and first 10 gives ceil(11/10) = 2.
            paras.Add("@PageNo", Math.Ceiling((decimal)(first + 1) / count));
            paras.Add("@PageSize", count);
            paras.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);

            using (var dbContext = DbContextFactory.Create())
            {
                var result = dbContext.QueryDataTable("Web_LoadPromotionIndex", paras, null, null, CommandType.StoredProcedure);
                // The output value is only filled once the procedure has run, so it is read after
                // QueryDataTable returns. This value, not result.Rows.Count, becomes the item
                // count.
                this.SetItemCount(paras.Get<int>("@RowCount"));
                return result;
            }
        }

        /// <summary>
        /// Replaces the reference instead of copying fields, so the provider shares the caller's
        /// object and later changes to it show up in the next Query.
        /// </summary>
        public override void SetQueryParams(PromoRuleBillSelectorPageParam argument)
        {
            queryParams = argument;
        }
    }
}
