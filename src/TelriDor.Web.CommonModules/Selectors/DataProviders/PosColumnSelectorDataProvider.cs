/*
 * Lists POS terminals together with their linked stock for a column selector, using an inline SQL
 * query instead of a stored procedure. Query starts from a fixed join of posinfo and STOCK and
 * adds a search clause only when a filter is set. It then orders the results by terminal code and
 * name.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 门店后台列选择器数据源
    /// </summary>
    [Serializable]
    public class PosColumnSelectorDataProvider : MemoryDataProviderBase<PosColumnSelectorPageParam>
    {
        public PosColumnSelectorDataProvider(PosColumnSelectorPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }
        protected override DataTable Query()
        {
            SqlDbParameters parms = new SqlDbParameters();
            // StypeId is bound as one string and split on commas by dbo.f_split inside the query,
            // so several store types can be given together, as in "3,7".
            parms.Add("@StypeId", queryParams.StypeId.AsEmptyIfNull());
            string sql = @" select posid,A.ktypeid,A.usercode,A.fullname,B.usercode as 'kusercode', B.FullName AS 'kfullname' from posinfo A INNER JOIN STOCK B ON A.ktypeid=B.typeId where A.stypeid in (select * from dbo.f_split(@StypeId,','))";

            // A null or empty filter adds no clause. Otherwise the text is bound as @Filter and
            // matched as a substring against the code, name and pycode of both the terminal and
            // its stock; for example, "ab" matches a stock named "Lab".
            if (!string.IsNullOrEmpty(queryParams.Filter))
            {
                parms.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
                sql += " and (A.usercode like '%' + @Filter + '%' or A.fullname like '%' + @Filter + '%' or A.pycode like '%' + @Filter + '%' or B.usercode like '%' + @Filter + '%' or B.fullname like '%' + @Filter + '%' or B.pycode like '%' + @Filter + '%') ";
            }

            // ORDER BY is appended last so that it follows the optional filter condition.
            sql += " order by A.usercode,A.fullname ";

            using (var context = DbContextFactory.Create())
            {
                // CommandType.Text makes the context run sql as query text rather than as a
                // procedure name.
                return context.QueryDataTable(sql, parms, null, null, CommandType.Text);
            }
        }
        /// <summary>
        /// Filter, Id, OperateType and PayType are copied here, though the query uses only
        /// StypeId and Filter.
        /// </summary>
        public override void SetQueryParams(PosColumnSelectorPageParam queryParams)
        {
            this.queryParams.StypeId = queryParams.StypeId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter;
            this.queryParams.Id = queryParams.Id;
            this.queryParams.OperateType = queryParams.OperateType.AsEmptyIfNull();
            this.queryParams.PayType = queryParams.PayType;
        }
    }
}
