/*
 * Resolves filter text to one match, but through Web_PtypeCategorySelector rather than the shared
 * GP_ExactMatchInfoQuery. It passes the TypeID and PtypeID from the page parameters along with the
 * filter and the session operator.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ReportSelectors.ReportPtypeCategorySelector;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// ReportPtypeCategoryService 的摘要说明
    /// </summary>
    public class ReportPtypeCategoryService : ReportSelectorService
    {
        [WebMethod]
        public DataTable QueryExactly(ReportPtypeCategoryPageParams queryParams)
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@OperatorID", SessionManager.EID);
                // The filter is sent as is, with no AsEmptyIfNull; the check above already
                // guarantees it is not empty.
                pars.Add("@Filter", queryParams.Filter);
                pars.Add("@TypeId", queryParams.TypeID);
                pars.Add("@ptypeid", queryParams.PtypeID);
                DataTable resultTable = null;
                using (var context = DbContextFactory.Create())
                {
                    resultTable = context.QueryDataTable("Web_PtypeCategorySelector",
                                                        pars, commandType: CommandType.StoredProcedure);
                }
                // The table is returned only for exactly one row, otherwise null.
                if (resultTable.Rows.Count == 1)
                {
                    return resultTable;
                }
            }
            return null;
        }
    }
}
