/*
 * Runs the GP_GetOperatorLimit stored procedure in the tenant database with the user's id as @EID.
 * The result is a map from each limit id, as text, to true.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Runtime.Session;
using TelriDor.Web.Models;
using System.Data;
using System.Linq;

namespace TelriDor.Web.Caches.LimitProvider
{
    public class LimitDataBaseProvider : DataBaseProvider
    {
        public LimitDataBaseProvider(IDbContextFactory factory)
            : base(factory)
        {
        }

        protected override object GetData(IUserContext tenantIdInfo)
        {
            HashObject setting = new HashObject();
            using (var db = dbFactory.CreateString(tenantIdInfo.DBName))
            {
                var dbParameter = new SqlDbParameters();
                dbParameter.Add("@EID", tenantIdInfo.UserId);

                var list = db.Select("GP_GetOperatorLimit", dbParameter, null, null, CommandType.StoredProcedure);
                // An empty or missing result returns null, not an empty map.
                if (list == null || list.Count == 0)
                {
                    return null;
                }
                list.ToList().ForEach(item =>
                {
                    // A row without limitid is stored under the key 0.
                    setting[item.GetValue("limitid", 0).ToString()] = true;
                });
                return setting;
            }
        }
    }
}
