/*
 * Queries area rows for a selector through one stored procedure. It sends the page number, page
 * size, parent id, filter, mode and session EID, and it never supplies an exact-match result.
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
    public class AreaTypeSelectorDataProvider : SelectorSpDataProviderBase<AreaTypeSelectorPageParam>
    {
        public AreaTypeSelectorDataProvider(AreaTypeSelectorPageParam queryParams) : base(queryParams)
        {
        }
        /// <summary>
        /// Always null, so this provider never hands back an exact-match table.
        /// </summary>
        protected override DataTable QueryExactly()
        {
            return null;
        }

        protected override DataTable Query(int first, int count)
        {
            var p = new SqlDbParameters();
            // @intRowCount is sent as a plain input of 0, not as an output. The item count below
            // is therefore taken from the rows actually returned, not from a total.
            p.Add("@intRowCount", 0);
            p.Add("@intPageSize", count);
            // One-based page from the zero-based offset: first 0 with count 20 gives (0 + 1) / 20
            // = 0.05, which rounds up to page 1. Count must be nonzero.
            p.Add("@intPageNo", Math.Ceiling(((decimal)first + 1) / count));
            p.Add("@parid", queryParams.parid);
            p.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
            p.Add("@Mode", queryParams.Mode);
            p.Add("@EID", SessionManager.EID);

            using (var db = DbContextFactory.Create())
            {
                var dt = db.QueryDataTable("Web_SearchOneArea", p);
                SetItemCount(dt?.Rows.Count ?? 0);
                return dt;
            }
        }

        public override void SetQueryParams( AreaTypeSelectorPageParam queryParams )
        {
			this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
			this.queryParams.parid = queryParams.parid.AsEmptyIfNull();
		}
	}
}
