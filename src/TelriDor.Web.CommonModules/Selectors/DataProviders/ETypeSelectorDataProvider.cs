/*
 * Supplies rows for a selector backed by stored procedures. QueryExactly asks
 * GP_ExactMatchInfoQuery with flag 3 for a single match, and Query returns one page from
 * Web_SearchOneE with its total row count. Both read the shared queryParams, which SetQueryParams
 * refreshes between requests.
 */
using System;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class ETypeSelectorDataProvider : SelectorSpDataProviderBase<ETypeSelectorPageParam>
    {
        public ETypeSelectorDataProvider(ETypeSelectorPageParam queryParams)
            : base(queryParams)
        {
        }

        /// <summary>
        /// 先进行编码精准匹配查询
        /// </summary>
        protected override DataTable QueryExactly()
        {
            // The lookup is skipped when the client asks for that or when the filter is empty, and
            // in either case null is returned.
            if (this.queryParams.IsSkipExactQuery  ) return null;
            if (this.queryParams.Filter.IsNotNullOrEmpty())
            {
                var dbParams = new SqlDbParameters()
                            .Add("@Flag", 3)
                            .Add("@filter", this.queryParams.Filter.AsEmptyIfNull())
                            .Add("@OperatorId", SessionManager.EID);

                DataTable result = null;

                using (var dbContext = DbContextFactory.Create())
                {
                    // The table is kept in a local so it can be used after the context is
                    // disposed. Only a result with exactly one row is treated as an exact match.
                    result = dbContext.QueryDataTable("GP_ExactMatchInfoQuery", dbParams, null, null, System.Data.CommandType.StoredProcedure, true);
                }
                if (result.Rows.Count == 1)
                    return result;
            }
            return null;
        }

        protected override DataTable Query(int first, int count)
        {
            var dbParams = new SqlDbParameters();
            dbParams.Add("@intPageSize", count);
            // With count 10, first 0 gives page 1 and first 10 gives page 2. count must not be
            // zero.
            dbParams.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));
            dbParams.Add("@ParID", this.queryParams.ParId.AsEmptyIfNull());
            dbParams.Add("@Filter", this.queryParams.Filter.AsEmptyIfNull());
            dbParams.Add("@Mode", this.queryParams.Mode);
            dbParams.Add("@EID", SessionManager.EID);
            dbParams.Add("@IfStop", this.queryParams.ifStop);
            dbParams.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);

            DataTable coll = null;
            using (var dbContext = DbContextFactory.Create())
            {
                coll = dbContext.QueryDataTable("Web_SearchOneE", dbParams, null, null, CommandType.StoredProcedure, true);
                // This read happens inside the using block, after the procedure has filled the
                // output parameter.
                this.SetItemCount(dbParams.Get<int>("@intRowCount"));
            }
            return coll;
        }

        public override void SetQueryParams(ETypeSelectorPageParam queryParams)
        {
            // Mode is not refreshed here and keeps its constructor value.
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.ifStop = queryParams.ifStop;
            this.queryParams.IsSkipExactQuery = queryParams.IsSkipExactQuery;

        }
    }
}
