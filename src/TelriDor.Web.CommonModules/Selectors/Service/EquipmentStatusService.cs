/*
 * Resolves an equipment filter to one record through GP_ExactMatchInfoQuery with flag 44. This
 * service has no skip-exact-query check, so any non-empty filter reaches the database.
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
    /// <summary>
    /// 
    ///     设备精确匹配
    /// </summary>
    public class EquipmentStatusService : WebService
    {


        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(); }
        }

        [WebMethod]
        public DataTable QueryExactly(EquipmentSelectorPageParam queryParams)
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                // The parameters are built before the context is created, so the context exists
                // only for the single procedure call.
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@Flag", 44);
                param.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                param.Add("@OperatorId", SessionManager.EID);
                using (var db = DbContextFactory.Create())
                {
                    var data =   db.QueryDataTable("GP_ExactMatchInfoQuery", param, commandType: CommandType.StoredProcedure);
                    // A table is returned only for exactly one row. Otherwise control leaves the
                    // using block and the method returns null.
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
