/*
 * Supplies currency rows to a selector through two stored procedures: an exact lookup that runs
 * only when a filter is set, and a paged search driven by a zero-based first row and a page size.
 * Both read the shared queryParams and add the session's EID. Both also record the returned row
 * count with SetItemCount before handing back the table.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;


namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 币种选择器
    /// </summary>
    [Serializable]
    public class CurrencySelectorDataProvider : SelectorSpDataProviderBase<CurrencySelectorPageParam>
    {
        /// <summary>
        /// 扩充构造函数
        /// </summary>
        /// <param name="queryParams"></param>
        public CurrencySelectorDataProvider(CurrencySelectorPageParam queryParams)
            : base(queryParams)
        {
        }
        /// <summary>
        /// 精确查询
        /// </summary>
        /// <returns></returns>
        protected override DataTable QueryExactly()
        {
            // An empty or missing filter returns null without touching the database, so callers of
            // the exact lookup must handle a null table.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                var cmd = new SqlDbParameters();
                cmd.Add("@dbtype", 17);
                cmd.Add("@filter", queryParams.Filter);
                cmd.Add("@chvOperatorID", SessionManager.EID);
                using (var db = this.DbContextFactory.Create())
                {
                    var dt1 = db.QueryDataTable("GP_BaseInfoQuery", cmd);
                    this.SetItemCount(dt1.Rows.Count);
                    return dt1;
                }
            }
            else
            {
                return null;
            }
            
        }


        /// <summary>
        /// 依据分页查询
        /// </summary>
        /// <param name="first"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        protected override DataTable Query(int first, int count)
        {
            var cmd = new SqlDbParameters();
            cmd.Add("@intRowCount", 0);
            cmd.Add("@intPageSize", count);
            // 这里一定要用decimal类型 如果用double 得到的页号是有小数点的
            cmd.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / (decimal)count));
            cmd.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
            cmd.Add("@Mode", queryParams.Mode);
            cmd.Add("@EID", SessionManager.EID);
            using (var db = this.DbContextFactory.Create())
            {
                var dt1 = db.QueryDataTable("Web_SearchOneCurrency", cmd);
                this.SetItemCount(dt1.Rows.Count);
                return dt1;
            }
        }

        public override void SetQueryParams(CurrencySelectorPageParam queryParams)
        {
            // Only Filter is refreshed, with null turned into empty; Mode keeps the value it was
            // given at construction.
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }

    }
}
