/*
 * Serves a selector list through stored procedures. The exact-match lookup returns a table only
 * when the filter hits exactly one row, and the paged search takes its total row count from an
 * output parameter. Both open their own database context per call and pass the session EID as
 * operator. SetQueryParams refreshes a few search inputs between queries, and every other
 * parameter keeps the value it was given at construction.
 */
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    using Galbenia.Web.Script;
    using Dapper;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.CommonModules.PageParam.Selectors;
    using TelriDor.Web.Core.DataProviderQuery;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using JalviTec.ORM;

    [Serializable]
    public class ATypeSelectorDataProvider : SelectorSpDataProviderBase<ATypeSelecotrPageParam>
    {
        public ATypeSelectorDataProvider(ATypeSelecotrPageParam queryParams) : base(queryParams)
        {
        }
        protected override DataTable QueryExactly()
        {
            // When the page sets IsSkipExactQuery, no exact-match call is made and null comes back
            // at once.
            if (queryParams.IsSkipExactQuery)
            {
                return null;
            }
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                var p = new SqlDbParameters();
				p.Add("@Flag", queryParams.Flag);
                p.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                p.Add("@OperatorId", SessionManager.EID);
                using (var db = DbContextFactory.Create())
                {
                    var dt = db.QueryDataTable("GP_ExactMatchInfoQuery", p);
                    // Zero matches and several matches both count as no exact match, so the method
                    // falls through to null.
                    if (dt.Rows.Count == 1)
                    {
                        return dt;
                    }
                }
            }

            return null;
        }
        protected override DataTable Query(int first, int count)
        {
            var p = new SqlDbParameters();
            p.Add("chvQueryType",queryParams.Type.AsEmptyIfNull());
            p.Add("pretype",queryParams.PreType.AsEmptyIfNull());
            p.Add("billtype",queryParams.BillType);
            p.Add("chvParid", queryParams.ParId.AsEmptyIfNull());
            p.Add("chvPOS", queryParams.Filter.AsEmptyIfNull());
            // Converts the zero-based row offset to a one-based page number: for first 20 and
            // count 10, (20 + 1) / 10 = 2.1, which rounds up to page 3. A count of 0 throws
            // DivideByZeroException.
            p.Add("intPageNo", Math.Ceiling(((decimal)first + 1) / count));
            p.Add("intPageSize",count);
            p.Add("chvOperatorID", queryParams.OperatorId);
            p.Add("sid", queryParams.SID);
            p.Add("typename", "");
            p.Add("@cid",queryParams.Cid);
            p.Add("@denominated", queryParams.BID);
            p.Add("gathertag", queryParams.GatherTag.AsEmptyIfNull());
            p.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            using (var db = DbContextFactory.Create())
            {
                var dt = db.QueryDataTable("Web_SearchOneAGalbenia", p);
                // The output parameter is read only after the query has run. The item count
                // therefore comes from @intRowCount, not from the rows in this page.
                SetItemCount(p.Get<int>("@intRowCount"));
                return dt;
            }
        }
        /// <summary>
        /// Copies only ParId, Filter and IsSkipExactQuery. Type, Flag and the other inputs keep
        /// their constructor values.
        /// </summary>
        public override void SetQueryParams(ATypeSelecotrPageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.IsSkipExactQuery=queryParams.IsSkipExactQuery;
        }
	}
}
