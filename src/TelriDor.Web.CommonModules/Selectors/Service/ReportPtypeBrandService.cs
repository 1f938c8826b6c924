/*
 * Matches filter text through GP_ExactMatchInfoQuery with flag 35 and returns the table only when
 * exactly one row comes back. Unlike most sibling services, it sends no @IsLimit.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ReportSelectors.ReportPtypeBrandSelector;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// ReportPtypeBrandService 的摘要说明
    /// </summary>
    public class ReportPtypeBrandService : ReportSelectorService
    {
        [WebMethod]
        public DataTable QueryExactly(ReportPtypeBrandPageParam queryParams)
        {
            // A null or empty filter returns null without touching the database.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@Flag", 35);
                pars.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                pars.Add("@OperatorId", SessionManager.EID);
                DataTable resultTable = null;
                using (var context = DbContextFactory.Create())
                {
                    resultTable = context.QueryDataTable("GP_ExactMatchInfoQuery", pars, commandType: CommandType.StoredProcedure);
                }
                // Several matches, like none, yield null.
                if (resultTable.Rows.Count == 1)
                {
                    return resultTable;
                }
            }
            return null;
        }
    }
}
