/*
 * Offers two lookups against GP_ExactMatchInfoQuery and a text query. QueryExactly uses flag 4,
 * always sets @showStopk to 1, and returns a table only for a single match. QueryFilter takes no
 * input: it joins dbo.F_GetManDetailKType for the session operator with bas_stock and returns the
 * kid and fullname rows that pass its filters.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ReportSelectors.ReportKTypeSelector;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// ReportKtypeService 的摘要说明
    /// </summary>
    public class ReportKtypeService : ReportSelectorService
    {
        [WebMethod]
        public DataTable QueryExactly(ReportKTypeSelectorPageParam queryParams)
        {
            // An empty filter skips the query and returns null.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@Flag", 4);
                pars.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                pars.Add("@OperatorId", SessionManager.EID);
                // @showStopk is fixed at 1 here, unlike the workshop service, which takes it from
                // the caller.
                pars.Add("@showStopk", 1);
                pars.Add("@IsLimit", queryParams.IsLimit);
                DataTable resultTable = null;
                using (var context = DbContextFactory.Create())
                {
                    resultTable = context.QueryDataTable("GP_ExactMatchInfoQuery", pars, commandType: CommandType.StoredProcedure);
                }
                // Only a one-row result is returned; anything else returns null.
                if (resultTable.Rows.Count == 1)
                {
                    return resultTable;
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
                // The operator id is bound as a parameter. The rows are restricted to those the
                // function returns for that operator, dropping typeid '00000' and deleted rows,
                // and no text filter applies.
                return context.QueryDataTable(
                    "select k.kid,k.fullname from dbo.F_GetManDetailKType(@OperatorId) f inner join bas_stock k on f.kid=k.kid where k.typeid != '00000' and k.deleted=0",
                    pars, commandType: System.Data.CommandType.Text);
            }
        }
    }
}
