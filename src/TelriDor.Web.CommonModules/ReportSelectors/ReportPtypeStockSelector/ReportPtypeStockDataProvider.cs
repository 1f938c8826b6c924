/*
 * Lists stock types from Bas_ptypestocktype whose user code or full name contains the filter,
 * ordered by user code. Query ignores first and count, so the whole matching set comes back in one
 * call and the item count equals the number of rows returned. SetQueryParams copies only the
 * filter and turns null into an empty string.
 */
using System.Data;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPtypeStockSelector
{
    [System.Serializable]
    public class ReportPtypeStockDataProvider : SelectorSpDataProviderBase<ReportPtypeStockSelectorPageParam>
    {
        public ReportPtypeStockDataProvider(ReportPtypeStockSelectorPageParam param) : base(param)
        {
        }
        /// <summary>
        /// 执行查询加载数据
        /// </summary>
        /// <param name="first"></param>
        /// <param name="count"></param>
        /// <returns>查询结果 DataTable</returns>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            string sql = string.Empty;

            // The filter is bound as a parameter and wrapped in % on both sides. An empty filter
            // becomes '%%', which matches every row whose code or name is not null.
            sql = @"
                       	SELECT 	id,
				                UserCode,
				                fullname
		                        FROM 	Bas_ptypestocktype
		                        WHERE 	UserCode LIKE '%'+@Filter+'%' OR fullname LIKE '%'+@Filter+'%'
		                        ORDER BY UserCode
                            ";

            parameters.Add("@Filter", queryParams.Filter);
            using (var dbContext = this.DbContextFactory.Create())
            {
                DataTable result = dbContext.QueryDataTable(sql, parameters);
                // Because there is no paging, the total count is simply the number of rows
                // returned.
                SetItemCount(result.Rows.Count);
                return result;
            }
        }

        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="queryParams">
        /// 这里的类型就是范型的类型 如这里填ReportPtypeStockSelectorPageParam
        /// </param>
        public override void SetQueryParams(ReportPtypeStockSelectorPageParam queryParams)
        {
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
    }
}
