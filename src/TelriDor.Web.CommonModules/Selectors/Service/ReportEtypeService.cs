/*
 * Resolves filter text to one match through GP_ExactMatchInfoQuery, passing the limit and
 * mini-program switches along. Like the sibling selector services, it returns the table only when
 * exactly one row comes back.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ReportSelectors.ReportEtypeSelector;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// ReportEtypeService 的摘要说明
    /// </summary>
    public class ReportEtypeService : ReportSelectorService
    {
        [WebMethod]
        public DataTable QueryExactly(ReportETypeSelectorPageParam queryParams)
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters pars = new SqlDbParameters();
                // The flag can be overridden by the caller: a null Flag sends 3 and a Flag of 5
                // sends 5.
                pars.Add("@Flag", queryParams.Flag ?? 3);
                pars.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                pars.Add("@OperatorId", SessionManager.EID);
                pars.Add("@IsLimit", queryParams.IsLimit);
                pars.Add("@IsMiniProgram", queryParams.IsMiniProgram);
                DataTable resultTable = null;
                using (var context = DbContextFactory.Create())
                {
                    resultTable = context.QueryDataTable("GP_ExactMatchInfoQuery", pars, commandType: CommandType.StoredProcedure);
                }
                // Zero or several matching rows both fall through to null.
                if (resultTable.Rows.Count == 1)
                {
                    return resultTable;
                }
            }
            return null;
        }
    }
}
