/*
 * Reads price tracking settings from the tenant database into a map from setting name to value.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Runtime.Session;
using System.Linq;

namespace TelriDor.Web.Caches.PriceTrackProvider
{
    public class PriceTrackDataBaseProvider : DataBaseProvider, IDataBaseProvider
    {
        public PriceTrackDataBaseProvider(IDbContextFactory factory)
            : base(factory)
        {
        }
        protected override object GetData(IUserContext tenantIdInfo)
        {
            // A tenant id of zero or less returns an empty map without opening a connection.
            if (tenantIdInfo.TenantId <= 0)
                return new HashObject();
            using (var db = dbFactory.CreateString(tenantIdInfo.DBName))
            {
                IHashObjectList result = db.Select(@"SELECT LOWER (name) as trackname,Value FROM Bas_PriceTrackConfig");
                var hashObject = new HashObject();
                result.ToList().ForEach(item =>
                {
                    // The key is lower-cased by SQL LOWER in the query, not in code, so it must be
                    // read under the alias trackname.
                    hashObject[item.GetValue("trackname", string.Empty)] = item["value"];
                });
                return hashObject;
            }

        }
    }
}
