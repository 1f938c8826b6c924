/*
 * Supplies rows for a selector from stored procedures, reading the filter, parent id, mode,
 * operator and bill type from the page parameters held by the base class. Query fetches the list
 * through Web_SearchOneS, while QueryExactly runs GP_BaseInfoQuery only when a filter is present.
 * SetQueryParams copies only ParId and Filter into the held parameters, so later queries pick up
 * new values for just those two.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using DbConnection = TelriDor.DbConnection.ConnectionUtils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    class STypeSelectorDataProvider : MemoryDataProviderBase<STypeSelectorPageParam>
    {
        public STypeSelectorDataProvider(STypeSelectorPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        protected override System.Data.DataTable QueryExactly()
        {
            // Without a filter there is nothing to match exactly, so null is returned and the
            // database is never called.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@dbtype", 0);
                parameters.Add("@filter", queryParams.Filter);
                parameters.Add("@isvoucherbill", queryParams.IsVoucherBill);
                parameters.Add("@chvOperatorID", queryParams.OperatorId);
                parameters.Add("@billtype", queryParams.BillType);

                using (var dbContext = DbContextFactory.Create())
                {
                    return dbContext.QueryDataTable("GP_BaseInfoQuery", parameters, commandType: CommandType.StoredProcedure);
                }
            }
            return null;
        }

        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@intRowCount", 0);
            parameters.Add("@searchState", 0);
            // Requests page 1 with a page size of 99999999, so the result comes back as a single
            // page.
            parameters.Add("@intPageSize", 99999999);
            parameters.Add("@intPageNo", 1);
            // Null ParId and Filter are sent as empty strings rather than as nulls.
            parameters.Add("@ParId", queryParams.ParId.AsEmptyIfNull());
            parameters.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
            parameters.Add("@Mode", queryParams.Mode);
            parameters.Add("@OperatorId", queryParams.OperatorId);
            parameters.Add("@billtype", queryParams.BillType);
            parameters.Add("@CheckLimit", queryParams.CheckLimit);
            using (var dbContext = DbContextFactory.Create())
            {
                return dbContext.QueryDataTable("Web_SearchOneS", parameters, commandType: CommandType.StoredProcedure);
            }
        }
        /// <summary>
        /// Only ParId and Filter are copied; Mode, OperatorId, BillType, CheckLimit and
        /// IsVoucherBill keep the values given to the constructor.
        /// </summary>
        public override void SetQueryParams(STypeSelectorPageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId;
            this.queryParams.Filter = queryParams.Filter;
        }
    }
}
