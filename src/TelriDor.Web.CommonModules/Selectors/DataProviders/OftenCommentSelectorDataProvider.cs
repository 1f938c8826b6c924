/*
 * Loads common comment entries from Bas_OftenComment into an in-memory data source, optionally
 * narrowed by the filter in queryParams and sorted by UserCode. SetQueryParams replaces only that
 * filter.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 常用备注选择器
    /// </summary>
    [Serializable]
    public class OftenCommentSelectorDataProvider : MemoryDataProviderBase<OftenCommentSelectorPageParam>
    {
        public OftenCommentSelectorDataProvider(OftenCommentSelectorPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // ID is returned as typeid, and Content is returned twice: once under its own name
                // and once as explain.
                string strSql =
                    @"SELECT 	[ID] AS typeid,
                                UserCode,
			                    Content,
			                    Content AS explain
                                FROM    Bas_OftenComment";
                var cmd = new SqlDbParameters();
                if (!string.IsNullOrEmpty(queryParams.Filter))
                {
                    // Line feeds are stripped before matching, so the filter "ab" matches a
                    // Content of "a", line feed, "b". The filter is passed as the @Filter
                    // parameter rather than being joined into the text.
                    strSql += " where REPLACE(UserCode, CHAR(10), '') LIKE N'%'+@Filter+'%' OR REPLACE(Content, CHAR(10), '') LIKE N'%'+@Filter+'%'";
                    cmd.Add("@Filter", queryParams.Filter);
                }
                // 按名字排序
                strSql += " ORDER BY UserCode";
                return db.QueryDataTable(strSql, cmd, null, null, CommandType.Text, true);
            }
        }

        public override void SetQueryParams(OftenCommentSelectorPageParam queryParams)
        {
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
    }
}
