/*
 * Serves a paged, searchable list from the Web_SearchOneD stored procedure, plus a single-row
 * lookup through GP_ExactMatchInfoQuery with flag 9. Query builds each page from the provider's
 * queryParams and records the procedure's total row count. QueryExactly answers only when the
 * filter matches exactly one row. Between searches, SetQueryParams changes ParId and Filter on
 * that same parameter object.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using Galbenia.Web.Script;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportDTypeSelector
{
    /// <summary>
    /// Department picker, paging through Web_SearchOneD.
    /// </summary>
    [System.SerializableAttribute]
    public class ReportDTypeSelectorDataProvider : SelectorSpDataProviderBase<ReportDTypeSelectorPageParam>
    {
        public ReportDTypeSelectorDataProvider(ReportDTypeSelectorPageParam queryParams)
            : base(queryParams) { }

        protected override DataTable QueryExactly()
        {
            // A null or empty filter skips the lookup and returns null without touching the
            // database.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters parameters = new SqlDbParameters()
                    .Add("@Flag", 9)
                    .Add("@filter", queryParams.Filter.AsEmptyIfNull())
                    .Add("@OperatorId", SessionManager.EID)
                    .Add("@delete", queryParams.IfStop)
                    .Add("@IsLimit", queryParams.IsLimit);
                DataTable dt = null;
                using (var dbcontext = DbContextFactory.Create())
                {
                    dt = dbcontext.QueryDataTable("GP_ExactMatchInfoQuery", parameters);
                }
                // Only a single match counts; zero rows, or two or more rows, both fall through to
                // null.
                if (dt.Rows.Count == 1)
                {
                    return dt;
                }
            }
            return null;
        }

        protected override DataTable Query(int first, int count)
        {
            // The page number is one-based and comes from the zero-based first row: first 0 with
            // count 20 gives ceil(1/20) = 1, and first 40 gives ceil(41/20) = 3. A count of 0
            // would throw on the decimal division.
            var parameters = new SqlDbParameters()
                .Add("@intPageSize", count)
                .Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count))//页码
                .Add("@ParId", queryParams.ParId.AsEmptyIfNull())
                .Add("@Filter", queryParams.Filter.AsEmptyIfNull())
                .Add("@OperatorId", SessionManager.EID)
                .Add("@IfStop", queryParams.IfStop)
                .Add("@IsLimit", queryParams.IsLimit)
                .Add("@NeedAllDepart", queryParams.NeedAllDepart) 
                .Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            DataTable dt = null;
            using (var dbcontext = base.DbContextFactory.Create())
            {
                dt = dbcontext.QueryDataTable("Web_SearchOneD", parameters, commandType: System.Data.CommandType.StoredProcedure);
                // The output parameter is read after the call has filled it, and its total, not
                // the number of rows on this page, goes to SetItemCount.
                SetItemCount(parameters.Get<int>("@intRowCount"));
            }
            return dt;
        }

        /// <summary>
        /// IfStop is not copied here, so it keeps the value set when the page opened.
        /// </summary>
        public override void SetQueryParams(ReportDTypeSelectorPageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
        
    }
}
