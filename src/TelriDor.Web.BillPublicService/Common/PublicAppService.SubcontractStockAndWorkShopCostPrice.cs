/*
 * Reads stock cost prices from the database. Two methods call scalar SQL functions for one product
 * at a time, and one passes a list to a stored procedure for a batch lookup. Each call opens its
 * own context from the connection factory and disposes it before returning.
 */
using System;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.BillPublicService.Common.Dto;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        public decimal GetSubcontractStockCostPrice(int pid, int bid, int PriceDot)
        {
            using (IDbContext db = this._dbConnectionFacotry.Create())
            {
                var result = db.Query("SELECT dbo.F_GetSubcontractStockCostPrice(@pid,@bid,@PriceDot) AS price", new { pid, bid, PriceDot }).FirstOrDefault();
                // No row or a null price yields 0 here, unlike the -1 that GetWorkShopCostPrice
                // returns for the same case.
                if (result == null || result.price == null)
                {
                    return 0;
                }
                return Convert.ToDecimal(result.price);
            }
        }

        public IHashObjectList GetCostPriceBatch(List<PtypeKtypeDto> dto)
        {
            using (IDbContext db = this._dbConnectionFacotry.Create())
            {
                SqlDbParameters p1 = new SqlDbParameters();
                // The whole list goes as one table-valued parameter, so every entry reaches the
                // procedure in a single call.
                p1.Add("@PTypeList", dto.ToDataTable());
                var result = db.Select("Web_StockCostPriceBatch", p1, commandType: CommandType.StoredProcedure);
                return result;
            }
        }


        public decimal GetWorkShopCostPrice(int pid, int wid, int PriceDot)
        {
            using (IDbContext db = this._dbConnectionFacotry.Create())
            {
                var result = db.Query("SELECT dbo.F_GetWorkShopStockCostPrice(@pid,@wid,@PriceDot) AS price", new { pid, wid, PriceDot }).FirstOrDefault();
                // A null maps to -1, so callers can tell an absent price from a zero cost.
                if (result == null || result.price == null)
                {
                    return -1;
                }
                return Convert.ToDecimal(result.price);
            }
        }
    }
}
