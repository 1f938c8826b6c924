/*
 * Resolves a material filter to one record by calling GP_ExactMatchInfoQuery with flag 9, the
 * filter text and the operator id from SessionManager.EID. Requests marked to skip the exact
 * query, and empty filters, get null without any database context being created.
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
    ///     物料精确匹配
    /// </summary>
    public class DtypeService : WebService
    {


        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(); }
        }

        [WebMethod]
        public DataTable QueryExactly(DTypeSelectorPageParam queryParams)
        {
            if (queryParams.IsSkipExactQuery)
            {
                return null;
            }

            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                  using (var db = DbContextFactory.Create())
                    {
                             SqlDbParameters param = new SqlDbParameters();
                            param.Add("@Flag",9);
                            param.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                             param.Add("@OperatorId", SessionManager.EID);
                             DataTable dt = null;
                             dt =   db.QueryDataTable("GP_ExactMatchInfoQuery", param, commandType: CommandType.StoredProcedure);
                             // Only a single row counts as an exact match. No rows or several rows
                             // fall through to null, and the using block disposes the context on
                             // both paths.
                             if (dt.Rows.Count == 1)
                             {
                                 return dt;
                             }
                   }
            }
                  
              

            return null;
        }



      
    }
}
