/*
 * Resolves a customer or supplier typed into a selector to a single record. Requests marked to
 * skip the exact query, and empty filters, return null at once. Otherwise a flag is chosen from
 * BidType and ChrBTypeLx, and GP_ExactMatchInfoQuery runs with that flag, the outsourcing setting,
 * the filter and the signed-in operator id. The table is returned only when that call yields one
 * row whose bid is neither 2 nor 3; every other result gives null.
 */
using System;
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
    ///     客户精确匹配
    /// </summary>
    public class BtypeColumnService : WebService
    {


        /// <summary>
        /// The IoC container is asked on each read rather than the factory being cached in a field.
        /// </summary>
        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(); }
        }

        [WebMethod]
        public DataTable QueryExactly(BTypeSelectorPageParam queryParams)
        {
            if (queryParams.IsSkipExactQuery)
            {
                return null;
            }

            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                  using (var db = DbContextFactory.Create())
                    {      
                             // Example: BidType 1 gives flag 2 and any other BidType gives 12.
                             // ChrBTypeLx "1" then overrides this with 21 or 121, and "2" with 22
                             // or 122. Any other code keeps 2 or 12.
                             int flag = queryParams.BidType == 1?2:12; //客户2、供应商12
                             if (queryParams.ChrBTypeLx == "1") flag = queryParams.BidType == 1 ? 21 : 121; //供方供应商21，121，供方客户22，122，
                             if (queryParams.ChrBTypeLx == "2") flag = queryParams.BidType == 1 ? 22 : 122;
                            var param = new SqlDbParameters();
                            param.Add("@Flag", flag);
                            param.Add("@IsOutsourcing", queryParams.IsOutsourcing);
                            param.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                             param.Add("@OperatorId", SessionManager.EID);
                             var dt =   db.QueryDataTable("GP_ExactMatchInfoQuery", param, commandType: CommandType.StoredProcedure);
                            // Zero rows, several rows, or a single row with bid 2 or 3 all leave
                            // the using block, which disposes the context, and the method then
                            // returns the final null.
                            if (dt.Rows.Count == 1 && Convert.ToInt32(dt.Rows[0]["bid"]) != 2 && Convert.ToInt32(dt.Rows[0]["bid"]) != 3)
                            {
                                return dt;
                            }
                   }
            }
                  
              

            return null;
        }



      
    }
}
