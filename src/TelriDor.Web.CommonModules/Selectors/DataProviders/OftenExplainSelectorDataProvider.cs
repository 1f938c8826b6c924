/*
 * Returns common summary entries from Bas_OftenExplain whose UserCode or Content, with line feeds
 * removed, contains the current filter. Results are sorted by UserCode, and the number of rows
 * returned is recorded.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;


namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 常用摘要选择器
    /// </summary>
    [Serializable]
    public class OftenExplainSelectorDataProvider : SelectorSpDataProviderBase<OftenExplainSelectorPageParam>
    {
        public OftenExplainSelectorDataProvider(OftenExplainSelectorPageParam queryParams)
            : base(queryParams)
        {
        }

        protected override DataTable Query(int first, int count)
        {
            string strSql = string.Empty;

            // 取全部
            strSql = @"
                       	SELECT 	[ID] AS typeid,
			                UserCode,
			                Content,
			                Content AS explain
		                        FROM 	Bas_OftenExplain
		                        WHERE 	REPLACE(UserCode, CHAR(10), '') LIKE N'%'+@Filter+'%' OR REPLACE(Content, CHAR(10), '') LIKE N'%'+@Filter+'%'
		                        ORDER BY UserCode
                            ";
            var cmd = new SqlDbParameters();
            cmd.Add("@Filter", queryParams.Filter);

            using (var db = this.DbContextFactory.Create())
            {
                var dt = db.QueryDataTable(strSql, cmd, null, null, CommandType.Text, true);
                this.SetItemCount(dt.Rows.Count);
                return dt;
            }
        }

        public override void SetQueryParams(OftenExplainSelectorPageParam queryParams)
        {
            // Null is stored as empty, so the query receives an empty string rather than null.
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
    }
}
