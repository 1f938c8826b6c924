/*
 * Feeds the currency selector from stored procedures. QueryExactly runs GP_BaseInfoQuery with the
 * filter, Query fetches a page from Web_SearchOneCurrency, and SetQueryParams copies only Filter
 * from new requests. Both queries set the item count from the rows they return and dispose their
 * context before returning.
 */
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportCurrencySelector
{
    [Serializable]
    public class ReportCurrencySelectorDataProvider : SelectorSpDataProviderBase<ReportCurrencySelectorPageParam>
    {
        public ReportCurrencySelectorDataProvider(ReportCurrencySelectorPageParam queryParams)
            : base(queryParams)
        {

        }
        /// <summary>
        /// 精确匹配
        /// </summary>
        /// <returns></returns>
        protected override System.Data.DataTable  QueryExactly()
        {
            // Returns whatever rows come back, even none or several, and returns null when Filter
            // fails IsNotNullOrEmpty; @dbtype is passed as a fixed value.
            if(queryParams.Filter.IsNotNullOrEmpty())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@dbtype", 17);
                parameters.Add("@filter", queryParams.Filter);

                parameters.Add("@chvOperatorID", SessionManager.EID);
                DataTable dataTable = null;
                using (IDbContext eassisdbContext = DbContextFactory.Create())
                {
                    dataTable = eassisdbContext.QueryDataTable("GP_BaseInfoQuery",parameters);
                    SetItemCount(dataTable.Rows.Count);
                    return dataTable;
                }
            }
            return null;
        }

        protected override System.Data.DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@intRowCount", 0);
            parameters.Add("@intPageSize", count);
            // first 0 with count 10 gives page 1, and first 10 gives page 2; a count of zero
            // throws DivideByZeroException.
            parameters.Add("@intPageNo", Math.Ceiling(((decimal)first + 1) / count));
            parameters.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
            // Mode comes from the page parameters and is empty unless Filter passes
            // IsNotNullOrEmpty.
            parameters.Add("@Mode", queryParams.Mode);
            parameters.Add("@EID", SessionManager.EID);
            DataTable dataTable = null;
            using (IDbContext eassisdbContext = DbContextFactory.Create())
            {
                dataTable = eassisdbContext.QueryDataTable("Web_SearchOneCurrency", parameters);
                SetItemCount(dataTable.Rows.Count);
            }
            return dataTable;
        }

        public override void SetQueryParams(ReportCurrencySelectorPageParam queryParams)
        {
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }

    }
}
