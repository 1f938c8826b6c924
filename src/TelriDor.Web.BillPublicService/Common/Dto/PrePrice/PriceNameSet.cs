/*
 * Loads all Bas_PriceNameSet rows as PriceNameDto objects through the factory's parameterless
 * Create, with no database name passed. PriceNameSetUtils uses it to fill the price-name cache
 * entry held under the empty-string key.
 */
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;

namespace TelriDor.Web.BillPublicService.Common.Dto.PrePrice
{
   public class PriceNameSet
    {
        private IDbContextFactory _dbConnectionFacotry;

        public PriceNameSet(IDbContextFactory dbConnectionFacotry)
        {
            this._dbConnectionFacotry = dbConnectionFacotry;
        }


       public List<PriceNameDto> GetListData()
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                var items = new List<PriceNameDto>();
                var rows = db.Query<PriceNameDto>("SELECT id,filedname,defaultname,setname,LimitValue  FROM  Bas_PriceNameSet").ToList();
                return rows;
            }

        }
    }
}
