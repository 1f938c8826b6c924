/*
 * Builds a new AccountConfiguration on each call from the master database connection string, the
 * caller's account connection string, company ID and SaaS flag, and the product tag, version and
 * release time constants; Data is always null.
 */
using TelriDor.DbConnection;
using TelriDor.Versions;
using JalviTec.DogClient;

namespace TelriDor.Web
{
    public class TenantConfig
    {
        public static AccountConfiguration Get(string accountConnectionString, long companyID, int isSaas)
        {
            // sql holds the master database connection string, which is fetched again on every
            // call.
            string sql = ConnectionUtils.GetFxMasterDBConnection();
            return new AccountConfiguration()
            {
                MasterConnectionString = sql,
                AccountConnectionString = accountConnectionString,
                CompanyID = companyID,
                ProductTag = TelriDorConditional.ProductTag.ToString(),
                IsSaas = isSaas,// Globals.IsSaaS,sdk会在master中获取
                Data = null,
                Version = TelriDorConditional.ProductVersion,
                ReleaseDate = TelriDorConditional.ReleaseTime,
            };
        }
    }
}
