/*
 * Resolves a fee-type filter to one record through the Web_QueryFeeType stored procedure, passing
 * the filter and the operator id from the session. The table is returned only when the procedure
 * yields exactly one row. Requests marked to skip the exact query, empty filters, and zero or
 * multiple rows all give null.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.ReportSelectors.EquipmentSelector;
namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// 
    ///     费用类型精确匹配
    /// </summary>
    public class FeetypeService : WebService
    {


        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(); }
        }

        [WebMethod]
        public DataTable QueryExactly(FeeTypeSelectorPageParams queryParams)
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
                            // This procedure takes the filter under the name @Serch, not the
                            // @filter used by GP_ExactMatchInfoQuery, so the name must stay
                            // spelled exactly as here.
                            param.Add("@Serch",queryParams.Filter.AsEmptyIfNull());
                            param.Add("@OperatorId", SessionManager.EID);
                            // This is registered as an Int32 output parameter with an initial
                            // value of 0. The check below relies on dt.Rows.Count and does not
                            // read this parameter back.
                            param.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
                             var dt = db.QueryDataTable("Web_QueryFeeType", param, commandType: CommandType.StoredProcedure);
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
