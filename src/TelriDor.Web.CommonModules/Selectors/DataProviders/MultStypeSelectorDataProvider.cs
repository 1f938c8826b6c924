/*
 * Serves a paged selector on top of SelectorSpDataProviderBase. Query(first, count) turns a row
 * offset into a page number and calls Web_SearchBS with the parent id, user code and full name.
 * QueryExactly sends the typed filter to GP_BaseInfoQuery. Both pass the number of rows they got
 * back to SetItemCount. SetQueryParams copies the four text criteria and turns nulls into empty
 * strings.
 */
using System;
using Galbenia.Web.Script;
using DbParameterSet = TelriDor.DbConnection.SqlDbParameters;
using System.Data;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using TelriDor.DbConnection;
using System.Linq;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class MultStypeSelectorDataProvider : SelectorSpDataProviderBase<MultStypeSelectorPageParam>
    {

        public MultStypeSelectorDataProvider(MultStypeSelectorPageParam queryParams)
            : base(queryParams)
        { }
      

        protected override DataTable QueryExactly()
        {
            // With an empty filter there is no exact lookup, and the null return leaves the work
            // to the paged query.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {               
                // @dbtype 0 and an empty @billtype are fixed. The filter goes in unchanged because
                // SetQueryParams has already normalised it.
                var queryParas = new SqlDbParameters()
                {
                     {"@dbtype", 0},
                     {"@filter", queryParams.Filter },
                     {"@isvoucherbill", queryParams.IsVoucherBill },
                     {"@chvOperatorID", queryParams.OperatorId },
                     {"@billtype","" },
                 };

                using (var db = DbContextFactory.Create())
                {
                    var dt = db.QueryDataTable("GP_BaseInfoQuery",
                                                       queryParas,
                                                       commandType: System.Data.CommandType.StoredProcedure);
                    // The table is returned with any row count, zero included, unlike the
                    // single-row rule used by the bill type selector.
                    this.SetItemCount(dt.Rows.Count);
                    return dt;
                }
            }
            return null;
        }

        protected override DataTable Query(int first, int count)
        {
            // The page number is computed from the zero-based offset, e.g. first 0 and count 20
            // give ceiling(1/20) = 1, first 20 gives ceiling(21/20) = 2, and first 25 also gives
            // 2. Count must be above zero for the division.
            var queryParas = new SqlDbParameters
                {
                    {"chvParid", queryParams.ParId.AsEmptyIfNull()},
                    {"intPageNo", Math.Ceiling((first + 1.0m) / count)},
                    {"intPageSize", count},
                    {"chvOperatorID", queryParams.OperatorId},
                    {"chvusercode", queryParams.UserCode.AsEmptyIfNull()},
                    {"chvfullname", queryParams.FullName.AsEmptyIfNull()}
                };

            using (var db = DbContextFactory.Create())
            {
                var dt = db.QueryDataTable("Web_SearchBS",
                                           queryParas,
                                           commandType: System.Data.CommandType.StoredProcedure);
                // The item count recorded is the number of rows on this page as returned by
                // Web_SearchBS.
                this.SetItemCount(dt.Rows.Count);
                return dt;
            }
        }
        /// <summary>
        /// Each criterion is stored as an empty string instead of null, so both queries can send it
        /// without further checks.
        /// </summary>
        public override void SetQueryParams(MultStypeSelectorPageParam queryParams)
        {
            base.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            base.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            base.queryParams.UserCode = queryParams.UserCode.AsEmptyIfNull();
            base.queryParams.FullName = queryParams.FullName.AsEmptyIfNull();
        }

    }
}
