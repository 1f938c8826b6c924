/*
 * Reads cost prices from the database. The two single-item methods evaluate a scalar SQL function
 * for one product, an ID and a quantity; the batch method sends a whole list to a stored
 * procedure. Each call opens its own connection from the factory and disposes it before returning.
 */
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Caches;
using TelriDor.Web.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Web;


namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// 获取产品成本价
        /// </summary>
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
               var result= db.Query("SELECT dbo.F_GetCostingPrice(@pid,@kid,@qty) AS costprice",new { pid=PID,kid=KID,qty=Qty }).FirstOrDefault();
                // If no row comes back or the function yields NULL, the method falls through and
                // returns 0.
                if (result != null && result.costprice!=null)
                {
                    return Convert.ToDecimal(result.costprice);
                }
                return 0;
            }
        }
        /// <summary>
        /// 获取车间实际成本价
        /// </summary>
        public decimal GetWorkShopCostPrice(int PID, int WID, decimal Qty)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                var result = db.Query("SELECT dbo.F_GetWorkShopCostingPrice(@pid,@wid,@qty) AS costprice", new { pid = PID, wid = WID, qty = Qty }).FirstOrDefault();
                // Uses the same fallback as GetCostPrice: no row or a NULL value yields 0.
                if (result != null && result.costprice!=null)
                {
                    return Convert.ToDecimal(result.costprice);
                }
                return 0;
            }
        }
        public IHashObjectList GetWorkShopCostPriceBatch(List<PtypeWtypeDto> dto)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                // The list is converted into one DataTable and passed as a single parameter, so
                // every item reaches the procedure in one round trip.
                parameters.Add("@PTypeList", dto.ToDataTable());
                var result=db.Select("Web_WorkShopStockCostPriceBatch", parameters, null, null, CommandType.StoredProcedure);
                // The procedure's result set is returned unchanged as an IHashObjectList.
                return result;
            }
        }
    }
}
