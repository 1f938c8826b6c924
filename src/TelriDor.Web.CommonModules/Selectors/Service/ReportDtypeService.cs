/*
 * Looks up the typed filter text through GP_ExactMatchInfoQuery with flag 9 and hands back the
 * result only when exactly one row matches. DbContextFactory and the last-selection methods are
 * inherited from ReportSelectorService.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ReportSelectors.ReportDTypeSelector;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// ReportDtypeService 的摘要说明
    /// </summary>
    public class ReportDtypeService : ReportSelectorService
    {
        [WebMethod]
        public DataTable QueryExactly(ReportDTypeSelectorPageParam queryParams)
        {
            // A null or empty filter never reaches the database and yields null.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@Flag", 9);
                pars.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                pars.Add("@OperatorId", SessionManager.EID);
                pars.Add("@IsLimit", queryParams.IsLimit);
                DataTable resultTable = null;
                using (var context = DbContextFactory.Create())
                {
                    resultTable = context.QueryDataTable("GP_ExactMatchInfoQuery", pars, commandType: CommandType.StoredProcedure);
                }
                // A single row counts as an exact match; zero or several rows both return null.
                if (resultTable.Rows.Count == 1)
                {
                    return resultTable;
                }
            }
            return null;
        }
    }
}
