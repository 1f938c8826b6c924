/*
 * Serves a carriage-unit selector in two ways. An exact-match lookup runs through
 * GP_ExactMatchInfoQuery with a fixed flag and returns the table only when exactly one row
 * matches. A paged search runs through Web_SearchOneCarriage. Each call opens its own database
 * context and passes the session EID.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using Dapper;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class CarriageUnitSelectorDataProvider : SelectorSpDataProviderBase<CarriageUnitSelectorPageParam>
    {
        public CarriageUnitSelectorDataProvider(CarriageUnitSelectorPageParam queryParams) : base(queryParams)
        {
        }

        protected override DataTable QueryExactly()
        {
            // Unlike ATypeSelectorDataProvider there is no skip flag, so a non-empty filter always
            // triggers the exact-match call.
            if (queryParams.filter.IsNotNullOrEmpty())
            {
                var p = new SqlDbParameters();
                p.Add("@Flag", 33);
                p.Add("@filter", queryParams.filter.AsEmptyIfNull());
                p.Add("@OperatorId", SessionManager.EID);
                using (var db = DbContextFactory.Create())
                {
                    var dt = db.QueryDataTable("GP_ExactMatchInfoQuery", p);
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
			p.Add("@intRowCount", 0);
            p.Add("@intPageSize", count);
            // One-based page from the zero-based offset: first 10 with count 10 gives (10 + 1) /
            // 10 = 1.1, which rounds up to page 2.
            p.Add("@intPageNo", Math.Ceiling(((decimal)first + 1) / count));
            p.Add("@Filter", queryParams.filter.AsEmptyIfNull());
            p.Add("@Mode", queryParams.Mode);
            p.Add("@EID", SessionManager.EID);
            using (var db = DbContextFactory.Create())
            {
                var dt = db.QueryDataTable("Web_SearchOneCarriage", p);
                // @intRowCount goes in as an input, so the item count is the number of rows in
                // this result, or 0 for a null table.
                SetItemCount(dt?.Rows.Count ?? 0);
                return dt;
            }
        }


        /// <summary>
        /// Only the filter changes between searches. Mode stays as constructed.
        /// </summary>
        public override void SetQueryParams(CarriageUnitSelectorPageParam queryParams)
        {
            this.queryParams.filter = queryParams.filter.AsEmptyIfNull();
        }
    }
}
