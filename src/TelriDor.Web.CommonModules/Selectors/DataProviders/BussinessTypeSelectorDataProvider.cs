/*
 * Looks up business types for a selector through two stored procedures, each given the bill type,
 * the session operator id and the filter text. QueryExactly tries for a single exact match, and
 * Query fetches the list and records a total count. Both read the shared queryParams, which
 * SetQueryParams replaces outright.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 商务类型选择器 - 数据请求器
    /// </summary>
    [Serializable]
    public class BussinessTypeSelectorDataProvider : SelectorSpDataProviderBase<BussinessTypeSelectorPageParam>
    {
        public BussinessTypeSelectorDataProvider(BussinessTypeSelectorPageParam queryParams) : base(queryParams)
        {
        }

        /// <summary>
        /// Returns the table only when the exact-match procedure yields exactly one row; skipping,
        /// an empty filter, zero rows or several rows all give null.
        /// </summary>
        protected override DataTable QueryExactly()
        {
            if (this.queryParams.IsSkipExactQuery) { return null; }

            // A null or empty filter skips the database round trip entirely.
            if (this.queryParams.Filter.IsNotNullOrEmpty())
            {
                //精确查询
                var queryExactDbParams = new SqlDbParameters();
                queryExactDbParams.Add("@BillType", queryParams.BillType);
                queryExactDbParams.Add("@OperatorId", SessionManager.EID);
                queryExactDbParams.Add("@Flag", 36);
                queryExactDbParams.Add("@filter", this.queryParams.Filter.AsEmptyIfNull());


                using (var connection = this.DbContextFactory.Create())
                {
                    var table = connection.QueryDataTable("GP_ExactMatchInfoQuery", queryExactDbParams);
                    if (table.Rows.Count == 1) { return table; }
                }
            }
            return null;
        }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters queryParams = new SqlDbParameters();
            queryParams.Add("@BillType", this.queryParams.BillType);
            queryParams.Add("@OperatorId", SessionManager.EID);
            queryParams.Add("@Serch", this.queryParams.Filter.AsEmptyIfNull());
            // Declared as an Int32 output with a starting value of 0; it must be registered before
            // the call so the procedure can write the total into it.
            queryParams.Add("@intRowCount", direction: System.Data.ParameterDirection.Output, dbType: System.Data.DbType.Int32, value: 0);
            using (var conn = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dt = conn.QueryDataTable("Web_BussinessType", queryParams);
                // Must run after QueryDataTable, because the output value is only filled once the
                // procedure has executed.
                this.SetItemCount(queryParams.Get<int>("@intRowCount"));
                return dt;
            }
        }

        /// <summary>
        /// Swaps in the whole parameter object, so every field, including IsSkipExactQuery, follows
        /// the new argument.
        /// </summary>
        public override void SetQueryParams(BussinessTypeSelectorPageParam arguemnt)
        {
            this.queryParams = arguemnt;
        }
    }
}
