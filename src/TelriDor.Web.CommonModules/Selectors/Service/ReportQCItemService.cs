/*
 * Matches filter text through GP_ExactMatchInfoQuery_PQItem, passing the caller's Type and a fixed
 * @IfStop of 0. The caller can turn exact matching off entirely through IsSkipExactQuery.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.CommonModules.ReportSelectors.ReportQCItemSelector;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// ReportQCItemService 的摘要说明
    /// </summary>
    public class ReportQCItemService : ReportSelectorService
    {
        [WebMethod]
        public DataTable QueryExactly(ReportQCItemSelectorPageParam queryParams)
        {
            // This check runs before the filter test, so a skip request returns null even when
            // filter text is present.
            if (queryParams.IsSkipExactQuery) return null; // 参数要求不能直接使用精确查询

            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                pars.Add("@OperatorId", SessionManager.EID);
                pars.Add("@Type", queryParams.Type);
                pars.Add("@IfStop", 0);
                using (var context = DbContextFactory.Create())
                {
                    DataTable resultTable = context.QueryDataTable("GP_ExactMatchInfoQuery_PQItem", pars, commandType: CommandType.StoredProcedure);
                    // The row count is checked inside the using block, and a one-row table is
                    // returned from there.
                    if (resultTable.Rows.Count == 1)
                    {
                        return resultTable;
                    }
                }
            }
            return null;
        }
    }
}
