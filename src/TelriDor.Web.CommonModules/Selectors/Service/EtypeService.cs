/*
 * Resolves an employee filter to one record by running GP_ExactMatchInfoQuery with flag 3, the
 * filter and the operator id taken from the session. Requests marked to skip the exact query, and
 * empty filters, return null before any database context is created.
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
    ///     职员精确匹配
    /// </summary>
    public class EtypeService : WebService
    {


        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(); }
        }

        [WebMethod]
        public DataTable QueryExactly(ETypeSelectorPageParam queryParams)
        {
            if (queryParams.IsSkipExactQuery)
            {
                return null;
            }

            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                  // The context is created for each call and disposed by the using block,
                  // including when the row check fails and execution reaches the final null.
                  using (var db = DbContextFactory.Create())
                    {
                             SqlDbParameters param = new SqlDbParameters();
                            param.Add("@Flag",3);
                            param.Add("@filter",queryParams.Filter.AsEmptyIfNull());
                             param.Add("@OperatorId", SessionManager.EID);
                             DataTable dt = null;
                             dt =   db.QueryDataTable("GP_ExactMatchInfoQuery", param, commandType: CommandType.StoredProcedure);
                             // Exactly one row is treated as the match. Zero or several rows mean
                             // there is no unique match, so null is returned.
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
