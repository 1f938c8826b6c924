/*
 * Serves the region selector's rows through two stored procedures, using the session operator for
 * both. QueryExactly runs only when the filter has text, and returns a table only for a single
 * hit. Query fetches one page and passes the total row count to the pager through an output
 * parameter. SetQueryParams copies ParId, Filter and IfStop from each request into the parameters
 * kept since construction, so later queries see them. Mode is derived from Filter: empty with no
 * filter, name-or-code search otherwise.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportAreaTypeSelector
{
    /// <summary>
    /// Paged region selector; both the exact-match search and the list honour IsLimit.
    /// </summary>
    [Serializable]
    public class ReportAreaTypeSelectorDataProvider : SelectorSpDataProviderBase<ReportAreaTypeSelectorPageParam>
    {
        public ReportAreaTypeSelectorDataProvider(ReportAreaTypeSelectorPageParam queryParams)
            : base(queryParams)
        {

        }
        /// <summary>
        /// 查找精确匹配项个数
        /// </summary>
        /// <returns></returns>
        protected override DataTable QueryExactly()
        {
            // An empty filter skips the database and returns null.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                var parameters = new SqlDbParameters();
                // The same procedure serves the account selector with flags 5, 6, 7 or 100; this
                // selector always passes 10.
                parameters.Add("@Flag", 10);
                parameters.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                parameters.Add("@OperatorId", SessionManager.EID);
                parameters.Add("@IsLimit", queryParams.IsLimit);
                DataTable dataTable = null;
                using (IDbContext eassisdbContext = DbContextFactory.Create())
                {
                    dataTable = eassisdbContext.QueryDataTable("GP_ExactMatchInfoQuery", parameters);
                }
                // Only a single exact match counts; zero or several matches return null.
                if (dataTable.Rows.Count == 1)
                {
                    return (dataTable);
                }
            }
            return null;
        }
        /// <summary>
        /// count must not be zero, because it divides first + 1 in the page-number step and a
        /// decimal division by zero throws.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@intPageSize", count);
            // One-based page number: for example, first 0 with count 15 gives page 1.
            parameters.Add("@intPageNo", Math.Ceiling(((decimal)first + 1) / count));
            parameters.Add("@ParID", queryParams.ParId.AsEmptyIfNull());
            parameters.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
            // Mode is never stored; it is worked out from Filter each time, so an empty filter
            // sends an empty mode.
            parameters.Add("@Mode", queryParams.Mode);
            parameters.Add("@EID", SessionManager.EID);
            parameters.Add("@IfStop", queryParams.IfStop);
            // The procedure writes the total number of matching rows here, not the page size, so
            // the pager can count all pages.
            parameters.Add("@intRowCount", 0, dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);
            //查询科目是否进行经营组织权限判定
            parameters.Add("@IsLimit", queryParams.IsLimit);
            DataTable dataTable = null;
            using (IDbContext eassisdbContext = DbContextFactory.Create())
            {
                dataTable = eassisdbContext.QueryDataTable("Web_SearchOneArea", parameters);
                SetItemCount(parameters.Get<int>("@intRowCount"));
            }
            return dataTable;
        }

        /// <summary>
        /// Only ParId, Filter and IfStop are updated from the request.
        /// </summary>
        public override void SetQueryParams(ReportAreaTypeSelectorPageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            // IfStop is copied as is; it is an int, so it has no null case to guard.
            this.queryParams.IfStop = queryParams.IfStop;
        }
    }
}
