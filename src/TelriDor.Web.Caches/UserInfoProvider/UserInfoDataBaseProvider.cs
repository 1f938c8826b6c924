/*
 * Fetches the first row of Gp_GetAUserLim for the context's user id, on a context opened for its
 * DBName, and returns it as a hash object, or null when no row is found.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using JalviTec.ORM;

namespace TelriDor.Web.Caches.UserInfoProvider
{
    public class UserInfoDataBaseProvider : DataBaseProvider
    {
        public UserInfoDataBaseProvider(IDbContextFactory factory)
            : base(factory)
        {
        }
        protected override object GetData(TelriDor.Runtime.Session.IUserContext tenantIdInfo)
        {
            IHashObject dbo = new HashObject();
            using (var dbContext = dbFactory.CreateString(tenantIdInfo.DBName))
            {
                var dbSql = new SqlDbParameters();
                dbSql.Add("@eid", tenantIdInfo.UserId);
                // The ?? fallback and the Count check below both end in null for a missing row.
                dbo = dbContext.SelectFirstRow("Gp_GetAUserLim", dbSql) ?? new HashObject();
            }

            if (dbo == null || dbo.Count==0)
                return null;

            return dbo;
        }
    }
}
