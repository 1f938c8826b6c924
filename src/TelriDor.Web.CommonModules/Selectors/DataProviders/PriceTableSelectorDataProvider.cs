/*
 * Supplies price table rows to a selector through an exact lookup (GP_BaseInfoQueryPriceTable) and
 * a paged search (Web_SearchOnePriceTable). Both send the same five filters from queryParams
 * (code, full name, currency, explain and comment) plus the session's EID. Both record the
 * returned row count with SetItemCount. SetQueryParams refreshes those filters and leaves Mode as
 * set at construction.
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
    /// 价格表选择器
    /// </summary>
    [Serializable]
    public class PriceTableSelectorDataProvider : SelectorSpDataProviderBase<PriceTableSelectorPageParam>
    {
        public PriceTableSelectorDataProvider(PriceTableSelectorPageParam queryParams)
            : base(queryParams)
        {
        }

        protected override DataTable QueryExactly()
        {
            // This runs whatever the filters hold. Null string filters go out as empty text, while
            // the currency filter is passed unchanged.
            var cmd = new SqlDbParameters();
            cmd.Add("@UserCode", queryParams.filterUserName.AsEmptyIfNull());
            cmd.Add("@Fullname", queryParams.filterFullName.AsEmptyIfNull());
            cmd.Add("@CID", queryParams.filterCurrency);
            cmd.Add("@Explain ", queryParams.filterExplain.AsEmptyIfNull());
            cmd.Add("@Comment", queryParams.filterComment.AsEmptyIfNull());
            cmd.Add("@chvOperatorID", SessionManager.EID);

            using (var db = this.DbContextFactory.Create())
            {
                var dt = db.QueryDataTable("GP_BaseInfoQueryPriceTable", cmd);
                this.SetItemCount(dt.Rows.Count);
                return dt;
            }
        }

        protected override DataTable Query(int first, int count)
        {
            var cmd = new SqlDbParameters();
            cmd.Add("@intRowCount", 0);
            cmd.Add("@intPageSize", count);
            // 这里一定要用decimal类型 如果用double 得到的页号是有小数点的
            cmd.Add("@intPageNo", Math.Ceiling((decimal)(first + 1)/(decimal)count));
            // 查询条件
            cmd.Add("@UserCode", queryParams.filterUserName.AsEmptyIfNull());
            cmd.Add("@Fullname", queryParams.filterFullName.AsEmptyIfNull());
            cmd.Add("@CID", queryParams.filterCurrency);
            cmd.Add("@Explain", queryParams.filterExplain.AsEmptyIfNull());
            cmd.Add("@Comment", queryParams.filterComment.AsEmptyIfNull());
            cmd.Add("@Mode", queryParams.Mode);
            cmd.Add("@EID", SessionManager.EID);
            using (var db = this.DbContextFactory.Create())
            {
                var dt = db.QueryDataTable("Web_SearchOnePriceTable", cmd);
                this.SetItemCount(dt.Rows.Count);
                return dt;
            }
        }

        public override void SetQueryParams(PriceTableSelectorPageParam queryParams)
        {
            // Null text filters are stored as empty, so both queries send empty strings;
            // filterCurrency is copied as is.
            this.queryParams.filterUserName = queryParams.filterUserName.AsEmptyIfNull();
            this.queryParams.filterFullName = queryParams.filterFullName.AsEmptyIfNull();
            this.queryParams.filterCurrency = queryParams.filterCurrency;
            this.queryParams.filterExplain = queryParams.filterExplain.AsEmptyIfNull();
            this.queryParams.filterComment = queryParams.filterComment.AsEmptyIfNull();
        }
    }
}
