/*
 * Runs an exact-match lookup for a selector column and returns the match only when it is
 * unambiguous. If the page has not asked to skip exact matching and a filter was typed, it calls
 * GP_ExactMatchInfoQuery with flag 43, the filter, the session's operator id and the item type.
 * The resulting table is returned only when exactly one row came back; every other outcome yields
 * null.
 */
using Galbenia.Web.Ajax;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using JalviTec.ORM;
using TelriDor;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    public class FreeItemColumnService : WebService
    {

        /// <summary>
        /// Resolve is called on every read of this property, and this class keeps no copy of the
        /// factory.
        /// </summary>
        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(""); }
        }


        /// <summary>
        /// 精确查询收费项目
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable QueryExactly(FreeItemSelecotrPageParam queryParams)
        {

            // A page can opt out of exact matching. Returning null here looks the same to the
            // caller as finding no single match.
            if (queryParams.IsSkipExactQuery)
            {
                return null;
            }

            if (queryParams.Filter.IsNotNullOrEmpty())
            {

                SqlDbParameters parameters = new SqlDbParameters();



                parameters.Add("@Flag", 43);
                parameters.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                parameters.Add("@OperatorId", SessionManager.EID);
                parameters.Add("@ItemTypeID", queryParams.ItemTypeID);


                using (IDbContext dbContext = this.DbContextFactory.Create())
                {

                    DataTable dbPtype = dbContext.QueryDataTable("GP_ExactMatchInfoQuery", parameters, commandType: CommandType.StoredProcedure);

                    // Zero rows and several rows both fall through to null, so only a filter that
                    // names one item selects it.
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
