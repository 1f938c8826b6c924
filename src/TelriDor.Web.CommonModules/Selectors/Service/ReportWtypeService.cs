/*
 * Offers an exact-match lookup and an unfiltered list. QueryExactly calls GP_ExactMatchInfoQuery
 * with flag 32 and lets the caller's IfStop decide @showStopk, returning the table only for one
 * row. QueryFilter returns WID and FullName for the workshops that dbo.F_GetManDetailWType yields
 * for the session operator, minus typeid '00000' and deleted rows.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ReportSelectors.ReportWTypeSelector;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// ReportWtypeService 的摘要说明
    /// </summary>
    public class ReportWtypeService : ReportSelectorService
    {
        [WebMethod]
        public DataTable QueryExactly(ReportWTypeSelectorPageParam queryParams)
        {
            // A null or empty filter skips the lookup and returns null.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@Flag", 32);
                pars.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                pars.Add("@OperatorId", SessionManager.EID);
                // Unlike the stock service, which fixes this at 1, the value here comes from the
                // caller's IfStop.
                pars.Add("@showStopk", queryParams.IfStop);
                using (var context = DbContextFactory.Create())
                {
                    DataTable resultTable = context.QueryDataTable("GP_ExactMatchInfoQuery", pars, commandType: CommandType.StoredProcedure);
                    // The table is returned only when exactly one row matches.
                    if (resultTable.Rows.Count == 1)
                    {
                        return resultTable;
                    }
                }
            }
            return null;
        }

        [WebMethod]
        public DataTable QueryFilter()
        {
            SqlDbParameters pars = new SqlDbParameters();
            pars.Add("@OperatorId", SessionManager.EID);
            using (var context = DbContextFactory.Create())
            {
                // The operator id is bound as a parameter, and the result is limited by the
                // operator's function rows and the two exclusions, with no text filter.
                return context.QueryDataTable(
                    "select w.WID,w.FullName from dbo.F_GetManDetailWType(@OperatorId) f inner join Bas_Workshop w on f.WID=w.WID where w.typeid !='00000' and w.deleted=0",
                    pars, commandType: System.Data.CommandType.Text);
            }
        }
    }
}
