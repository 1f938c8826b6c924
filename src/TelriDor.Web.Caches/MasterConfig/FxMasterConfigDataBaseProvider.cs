/*
 * Reads the system config key/value rows from the master database, which does not depend on the
 * tenant. It returns them as a map keyed by the trimmed config key.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Runtime.Session;
using System;
using System.Linq;

namespace TelriDor.Web.Caches.MasterConfig
{
    public class FxMasterConfigDataBaseProvider : DataBaseProvider
    {
        public FxMasterConfigDataBaseProvider(IDbContextFactory factory)
            : base(factory)
        {
        }

        protected override object GetData(IUserContext tenantIdInfo)
        {
            IHashObject configData = new HashObject();
            IHashObjectList dataSource = new HashObjectList();
            using (var db = dbFactory.CreateFxMaster())
            {
                var sql = "SELECT configkey,configvalue FROM FMD_SYSConfig";
                dataSource = db.Select(sql);
            }
            // No rows gives null rather than an empty map.
            if (dataSource.Count <= 0) return null;

            dataSource.ToList().ForEach(item =>
            {
                string configkey = item["configkey"].ToString().Trim();
                // Keys that are blank after trimming are skipped, and a repeated key keeps the
                // value of its last row.
                if (!configkey.IsNullOrWhiteSpace())
                {
                    configData[configkey] = item["configvalue"];
                }
            });
            return configData;
        }


    }
}
