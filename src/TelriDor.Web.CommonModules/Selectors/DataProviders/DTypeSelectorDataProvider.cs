/*
 * Supplies rows for a selector backed by stored procedures. QueryExactly looks up a single exact
 * match through GP_ExactMatchInfoQuery with flag 9, and Query pages through Web_SearchOneD.
 * IsFirst on the shared queryParams gates Query, so it returns an empty table until SetQueryParams
 * clears IsFirst and copies in the client's filter fields.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class DTypeSelectorDataProvider : SelectorSpDataProviderBase<DTypeSelectorPageParam>
    {
        public DTypeSelectorDataProvider(DTypeSelectorPageParam queryParams) : base(queryParams) { }

        /// <summary>
        /// 先进行编码精准匹配查询
        /// </summary>
        protected override DataTable QueryExactly()
        {
            // There is no IsSkipExactQuery check here, so any non-empty filter triggers the
            // lookup. Only a single-row result counts as a match.
            if (this.queryParams.Filter.IsNotNullOrEmpty())
            {
                var dbParams = new SqlDbParameters()
                            .Add("@Flag", 9)  //9:单位
                            .Add("@filter", this.queryParams.Filter.AsEmptyIfNull())
                            .Add("@OperatorId", SessionManager.EID);
                using (var dbContext = DbContextFactory.Create())
                {
                    var result = dbContext.QueryDataTable("GP_ExactMatchInfoQuery", dbParams, null, null, System.Data.CommandType.StoredProcedure, true);
                    if (result.Rows.Count == 1)
                        return result;
                }
            }
            return null;
        }

        protected override System.Data.DataTable Query(int first, int count)
        {
            if (this.queryParams.IsFirst) return new System.Data.DataTable();   //由客户端可以指定首次加载时值返回空

            var dbParams = new SqlDbParameters();

            dbParams.Add("@intRowCount", 0);
            dbParams.Add("@intPageSize", count);
            // This is the one-based page number for a zero-based offset. For example, first 40
            // with count 20 gives page 3. count must not be zero.
            dbParams.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));
            dbParams.Add("@ParId", this.queryParams.ParId.AsEmptyIfNull());
            dbParams.Add("@Filter", this.queryParams.Filter.AsEmptyIfNull());
            dbParams.Add("@IfStop", this.queryParams.IsStop);
            dbParams.Add("@OperatorId", SessionManager.EID);
            // The total reported through this output parameter is read after the procedure runs
            // and becomes the item count.
            dbParams.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            using (var dbContext = DbContextFactory.Create())
            {
                var coll = dbContext.QueryDataTable("Web_SearchOneD", dbParams, null, null, CommandType.StoredProcedure, true);
                this.SetItemCount(dbParams.Get<int>("@intRowCount"));
                return coll;
            }
        }
        public override void SetQueryParams(DTypeSelectorPageParam queryParams)
        {
            this.queryParams.IsFirst = false;
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.IsStop = queryParams.IsStop;
        }
    }
}
