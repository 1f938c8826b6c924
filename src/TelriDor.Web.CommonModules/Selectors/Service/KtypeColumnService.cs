/*
 * Exact-match lookup behind a selector column, following the same flow as the other selector
 * services. It checks the skip flag and a non-empty filter, then calls GP_ExactMatchInfoQuery with
 * flag 4, and returns the table only when exactly one row matches.
 */
using Galbenia.Web.Ajax;
using System.Data;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    public class KtypeColumnService : WebService
    {
        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(""); }
        }

        /// <summary>
        /// 精确查询仓库
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable QueryExactly(KTypeSelecotrPageParam queryParams)
        {

            if (queryParams.IsSkipExactQuery)
            {
                return null;
            }

            if (queryParams.Filter.IsNotNullOrEmpty())
            {

                SqlDbParameters parameters = new SqlDbParameters();



                parameters.Add("@Flag", 4);
                parameters.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                parameters.Add("@OperatorId", SessionManager.EID);
                // @showStopk is always sent as 0, and nothing on the page param can change it.
                parameters.Add("@showStopk", 0);


                using (IDbContext dbContext = this.DbContextFactory.Create())
                {

                    DataTable dbPtype = dbContext.QueryDataTable("GP_ExactMatchInfoQuery", parameters, commandType: CommandType.StoredProcedure);

                    // The using block disposes the context after this return, but the DataTable is
                    // already filled in memory and stays usable by the caller.
                    if (dbPtype.Rows.Count == 1)
                    {
                        return dbPtype;

                    }
                }
            }
            return null;
        }
    }
}
