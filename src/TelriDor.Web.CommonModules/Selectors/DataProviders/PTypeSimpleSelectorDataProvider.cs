/*
 * Fetches one page of goods rows for the simple goods selector by calling the stored procedure
 * Web_SearchOnePS. SetQueryParams copies the incoming filter values into the held queryParams and
 * turns null strings into empty ones with AsEmptyIfNull. Query later reads those fields to build
 * the procedure parameters, turning the requested row window into a 1-based page number.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 通用选择器-货品选择器（简洁）数据提供器
    /// </summary>
    [Serializable]
    public class PTypeSimpleSelectorDataProvider : SelectorSpDataProviderBase<PTypeSimpleSelectorPageParam>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connectionString">数据库连接字符串链接</param>
        public PTypeSimpleSelectorDataProvider(string connectionString, PTypeSimpleSelectorPageParam queryParams)
            : base(queryParams)
        {

        }

        /// <summary>
        /// first is a zero-based row offset and count is the page size, both supplied by the base
        /// class.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            var parms = new SqlDbParameters();
            parms.Add("chvParid", queryParams.ParId);
            // Offset to page: first 0 with count 20 gives ceil(1/20) = 1, first 20 gives
            // ceil(21/20) = 2, and first 40 gives 3. A count of zero throws DivideByZeroException
            // in the decimal division.
            var page = Math.Ceiling((decimal)(first + 1) / count);
            parms.Add("intPageNo", page);
            parms.Add("intPageSize", count);
            parms.Add("chvOperatorID", SessionManager.EID);
            parms.Add("chvusercode", queryParams.UserCode);
            parms.Add("chvfullname", queryParams.FullName);
            parms.Add("chventrycode", queryParams.EntryCode);
            parms.Add("chvarea", queryParams.Area);
            parms.Add("@filter", queryParams.Filter.AsEmptyIfNull());
            parms.Add("@iscombination", queryParams.IsCombination);
            parms.Add("@ispopup", queryParams.IsPopup);
            // Declared as an Int32 output parameter, but its value is not read after the call.
            parms.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);

            using (var context = DbContextFactory.Create())
            {
                var result = context.QueryDataTable("Web_SearchOnePS", parms, null, null, CommandType.StoredProcedure);
                // The item count is the number of rows in the returned page, not the value of
                // @intRowCount.
                this.SetItemCount(result.Rows.Count);
                return result;
            }
        }

        public override void SetQueryParams(PTypeSimpleSelectorPageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.UserCode = queryParams.UserCode.AsEmptyIfNull();
            this.queryParams.FullName = queryParams.FullName.AsEmptyIfNull();
            this.queryParams.EntryCode = queryParams.EntryCode.AsEmptyIfNull();
            this.queryParams.Area = queryParams.Area.AsEmptyIfNull();
            this.queryParams.IsCombination = queryParams.IsCombination;
            this.queryParams.IsPopup = queryParams.IsPopup;
        }
    }
}
