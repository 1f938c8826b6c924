/*
 * Looks up filter text through GP_ExactMatchInfoQuery with flag 1 and passes the caller's
 * BillType. It keeps only single-row results as an exact match.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ReportSelectors.ReportPTypeSelector;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// ReportPtypeService 的摘要说明
    /// </summary>
    public class ReportPtypeService : ReportSelectorService
    {
        [WebMethod]
        public DataTable QueryExactly(ReportPTypeSelectorPageParam queryParams)
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@Flag", 1);
                pars.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                pars.Add("@OperatorId", SessionManager.EID);
                // @IsService and @IsCombination are both fixed at 0 for this lookup, so the caller
                // cannot widen them.
                pars.Add("@IsService", 0);
                pars.Add("@IsCombination", 0);
                pars.Add("@BillType", queryParams.BillType);
                DataTable resultTable = null;
                using (var context = DbContextFactory.Create())
                {
                    resultTable = context.QueryDataTable("GP_ExactMatchInfoQuery", pars, commandType: CommandType.StoredProcedure);
                }
                // Zero or multiple rows return null; a single row returns the table.
                if (resultTable.Rows.Count == 1)
                {
                    return resultTable;
                }
            }
            return null;
        }
    }
}
