/*
 * Reads every row of Bas_PriceNameSet as PriceNameEntity objects from the database named by the
 * given identifier. It opens a file connection for each call and disposes of it once the query has
 * been turned into a list.
 */
using System.Collections.Generic;
using System.Linq;
using TelriDor;
using TelriDor.DbConnection;

namespace TelriDor.Web.BillPublicService.Common.Dto.PrePrice
{
    public class PriceNameDomainService
    {
        private IDbContextFactory _dbConnectionFacotry;

        public PriceNameDomainService(IDbContextFactory dbConnectionFacotry)
        {
            this._dbConnectionFacotry = dbConnectionFacotry;
        }

        public List<PriceNameEntity> GetListData(IDBIdentifier dbIdentifier)
        {
            using (var db = _dbConnectionFacotry.CreateFileConn(dbIdentifier.DBName))
            {
                var items = new List<PriceNameEntity>();
                // The query has no filter and no parameters, so every configured price name comes
                // back.
                return db.Query<PriceNameEntity>("SELECT id,filedname,defaultname,setname,limitvalue FROM Bas_PriceNameSet", null).ToList();
            }

        }
    }
}
