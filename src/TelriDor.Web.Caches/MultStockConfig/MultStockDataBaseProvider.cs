/*
 * Reads each bill type's checked flag from the tenant database's multi-stock configuration table.
 * It returns a map from bill type to that flag.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Runtime.Session;
using TelriDor.Web.Models;
using System.Linq;

namespace TelriDor.Web.Caches.MultStockConfig
{
    public class MultStockDataBaseProvider : DataBaseProvider
    {
        public MultStockDataBaseProvider(IDbContextFactory factory)
            : base(factory)
        {

        }

        protected override object GetData(IUserContext tenantIdInfo)
        {
            using (var db = dbFactory.CreateString(tenantIdInfo.DBName))
            {
                var allData = db.Select(@"SELECT billtype,ischecked FROM Sys_MulStockConfig");
                var hashObject = new HashObject();
                allData.ToList().ForEach(item =>
                {
                    var key = item["billtype"].ToString();
                    // Rows with a blank bill type are dropped, and for a repeated bill type the
                    // last row wins.
                    if (!key.IsNullOrWhiteSpace())
                    {
                        hashObject[key] = item["ischecked"];
                    }
                });
                return hashObject;
            }

        }
    }
}
