/*
 * Builds the system settings map from two databases. First come the tenant's sys_sysdata rows,
 * keyed by lower-cased subname. Then comes the actived flag read from the master account list for
 * this database name.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Runtime.Session;
using TelriDor.Web.Models;
using System;
using System.Linq;

namespace TelriDor.Web.Caches.SysDataProvider
{
    public class SysDataDataBaseProvider : DataBaseProvider
    {
        public SysDataDataBaseProvider(IDbContextFactory factory)
                                    : base(factory)
        {
        }

        protected override object GetData(IUserContext tenantIdInfo)
        {
            HashObject setting = new HashObject();

            using (var db = dbFactory.CreateString(tenantIdInfo.DBName))
            {
                db.Select("SELECT subname,subvalue FROM sys_sysdata").ToList().ForEach(item =>
                {
                    // Lower-cased keys let lookups such as SysDataClientCacheFilter's find entries
                    // by lower-case name.
                    setting[item.GetValue("subname", string.Empty).ToLower()] = item["subvalue"];
                });
            }

            using (var db = dbFactory.CreateFxMaster())
            {
                var dbParameter = new SqlDbParameters();
                dbParameter.Add("@dbname", tenantIdInfo.DBName);
                var ifvalidateaccount = db.ExecuteSingle<int>(0, "SELECT TOP 1 actived FROM FMD_AccountList where DBName=@dbname", dbParameter);

                // Written after the sys_sysdata rows, so it replaces any row whose subname is
                // ifvalidateaccount.
                setting["ifvalidateaccount"] = ifvalidateaccount;
            }
            return setting;
        }

    }
}
