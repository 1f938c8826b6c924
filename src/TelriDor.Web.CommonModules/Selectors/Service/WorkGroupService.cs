/*
 * Matches filter text through GP_ExactMatchInfoQuery with flag 40 and returns the table only when
 * exactly one row comes back. It derives directly from WebService and resolves its own
 * DbContextFactory.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ReportSelectors.ReportWorkGroup;
using TelriDor.Web.FrameWorks;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// WorkGroupService 的摘要说明
    /// </summary>
    public class WorkGroupService : WebService
    {
        protected IDbContextFactory DbContextFactory => IocInstance.Resolve<IDbContextFactory>("");

        [WebMethod]
        public DataTable QueryExactly(WorkGroupSelectorPageParam queryParams)
        {
            // A null or empty filter returns null without a database call.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@Flag", 40);
                pars.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                pars.Add("@OperatorId", SessionManager.EID);
                using (var context = DbContextFactory.Create())
                {
                    DataTable resultTable = context.QueryDataTable("GP_ExactMatchInfoQuery", pars, commandType: CommandType.StoredProcedure);
                    // The check runs inside the using block; zero or several rows return null.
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
