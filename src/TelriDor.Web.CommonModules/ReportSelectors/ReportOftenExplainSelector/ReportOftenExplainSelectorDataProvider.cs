/*
 * Lists entries of the Bas_OftenExplain table of reusable explanations whose code or content
 * contains the filter. The filter reaches the provider only through SetQueryParams, which copies
 * it with null turned into an empty string. Query then binds it to a plain text query and reports
 * the number of rows as the item count.
 */
using System;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService;
using Galbenia;
using System.Data.SqlClient;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportOftenExplainSelector
{
    [Serializable]
    public class ReportOftenExplainSelectorDataProvider : Core.DataProviderQuery.SelectorSpDataProviderBase<ReportOftenExplainSelectorPageParam>
    {
        public ReportOftenExplainSelectorDataProvider(ReportOftenExplainSelectorPageParam queryParams)
            : base(queryParams)
        {

        }
        /// <summary>
        /// Returns every match in one table, whatever first and count are, and the item count is
        /// the number of rows returned. An empty filter gives the pattern '%%' and matches every
        /// row.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters p = new SqlDbParameters();
            string sql = string.Empty;

            // ID comes back as typeid, and Content is selected a second time under the name
            // explain. Rows are sorted by UserCode as text.
            sql = @"
                       	SELECT 	[ID] AS typeid,
				                UserCode,
				                Content,
				                Content AS explain
		                        FROM 	Bas_OftenExplain
		                        WHERE 	UserCode LIKE '%'+@Filter+'%' OR Content LIKE '%'+@Filter+'%'
		                        ORDER BY UserCode
                            ";
          
            // Because the filter is a bound parameter, it is never SQL syntax. Any % or _ inside
            // it still works as a LIKE wildcard.
            p.Add("@Filter", queryParams.Filter);
            using (var db = DbContextFactory.Create())
            {
                var results = db.QueryDataTable(sql, p);
                SetItemCount(results.Rows.Count);
                return results;
            }

        }
        public override void SetQueryParams(ReportOftenExplainSelectorPageParam queryParams)
        {
            // Only Filter is taken from the argument, and every other field of it is ignored.
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
    }
}
