/*
 * Exact-match lookup for a selector backed by GP_ExactMatchInfoQuery with flag 42. It sends the
 * filter, the IniIds list and the operator id, and returns the table only when exactly one row
 * matches.
 */
using System.Data;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.ReportSelectors.ReportProcedure;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    public class ProcedureService : WebService 
    {
        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(""); }
        }

        /// <summary>
        /// 精确查询商品
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable QueryExactly(ProcedurePageParam queryParams)
        {

            // No skip flag is checked in this method; only an empty filter prevents the query.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {

                SqlDbParameters parameters = new SqlDbParameters();

                parameters.Add("@Flag", 42);
                parameters.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                // A null IniIds is sent as an empty string, so the procedure always receives a
                // value for this parameter.
                parameters.Add("@IniIds", queryParams.IniIds.AsEmptyIfNull());
                parameters.Add("@OperatorId", SessionManager.EID);




                using (IDbContext dbContext = this.DbContextFactory.Create())
                {

                    DataTable dbPtype = dbContext.QueryDataTable("GP_ExactMatchInfoQuery", parameters, commandType: CommandType.StoredProcedure);

                    // Only a single matching row counts as a hit; zero or several rows give null.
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
