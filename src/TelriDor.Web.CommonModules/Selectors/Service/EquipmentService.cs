/*
 * Looks up equipment by an exact filter through a stored procedure and hands back the result only
 * when it is unambiguous. Each call builds operator-bound parameters, opens a database context
 * from the container-resolved factory and disposes it after the query.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.ReportSelectors.EquipmentSelector;
namespace TelriDor.Web.CommonModules.Selectors.Service
{
    public class EquipmentService : WebService
    {


        /// <summary>
        /// Each read resolves the factory from the container again rather than caching it.
        /// </summary>
        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(); }
        }

        /// <summary>
        /// This service does not check IsSkipExactQuery; a single matching row is returned and
        /// anything else gives null.
        /// </summary>
        [WebMethod]
        public DataTable QueryExactly(EquipmentSelectorPageParam queryParams)
        {
            // When this check fails, no query runs and the method falls through to null.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters param = new SqlDbParameters();
                // Flag 41 selects the equipment search in the stored procedure.
                param.Add("@Flag", 41);
                param.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                param.Add("@OperatorId", SessionManager.EID);
                using (var db = DbContextFactory.Create())
                {
                    var data =   db.QueryDataTable("GP_ExactMatchInfoQuery", param, commandType: CommandType.StoredProcedure);
                    // Zero rows and several rows, such as two equipment records matching one
                    // filter, are treated alike as no match.
                    if (data.Rows.Count == 1)
                    {
                        return data;
                    }
                }
            }

            return null;
        }



    }
}
