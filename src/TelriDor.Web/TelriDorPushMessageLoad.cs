/*
 * Supplies the push-message SDK with its AppKey, AppSecret and XOP_Url settings for each tenant
 * database. Load returns the cached dictionary for the session's database when one exists.
 * Otherwise it reads name/value pairs from XOP_SS_SysInfo, or three empty defaults if that table
 * is absent, and caches the result. The cache is static, so all transient instances share it for
 * the life of the process.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web
{
    public class TelriDorPushMessageLoad : IPushMessageSDKConfig, ITransientDependency
    {

        /// <summary>
        /// Keyed by database name. Nothing in this class removes entries, so once a database is
        /// cached, later changes to its XOP_SS_SysInfo rows are not read again by Load.
        /// </summary>
        private static ConcurrentDictionary<string, Dictionary<string, string>> _apiInfo = new ConcurrentDictionary<string, Dictionary<string, string>>();
        public TelriDorPushMessageLoad()
        {
        }
        /// <summary>
        /// Row shape for the name/value query below.
        /// </summary>
        public class SysInfo
        {
            public string InfoName
            {
                get;
                set;
            }
            public string InfoValue
            {
                get;
                set;
            }
        }
        public Dictionary<string, string> Load()
        {


            var dbname = SessionManager.DataBase;
            var dto = Get(dbname);
            if (dto != null)
            {
                return dto;
            }
            dto = new Dictionary<string, string>();
            using (var scope = IocManager.Instance.Resolve<IDbContextFactory>().Create())
            {
                // The existence check means tenants without the table still get the keys AppKey,
                // AppSecret and XOP_Url, each with an empty value.
                var sql = @"IF EXISTS(SELECT * FROM sys.objects  WHERE name = 'XOP_SS_SysInfo' AND type = 'U')
                                   begin
                                        select InfoName,InfoValue from XOP_SS_SysInfo
                                   end
                                   else
                                   begin
                                        select 'AppKey' as InfoName, '' InfoValue
                                        union all
                                        select 'AppSecret' as InfoName,'' as InfoValue
                                        union all
                                        select 'XOP_Url' as InfoName,'' as InfoValue
                                   end";



                var rows = scope.Query<SysInfo>(sql).ToList();

                foreach (var item in rows)
                {
                    // Assigning through the indexer means a duplicate InfoName keeps the last
                    // value read instead of throwing.
                    dto[item.InfoName] = item.InfoValue;
                }
                // If two requests load the same database at once, the later AddOrUpdate replaces
                // the earlier dictionary, and that later one is the dictionary kept.
                _apiInfo.AddOrUpdate(dbname, dto, (k, v) =>
                {
                    return dto;
                });

            }

            return dto;
        }
        /// <summary>
        /// Returns the cached dictionary, or null, which Load treats as a cache miss. A null
        /// database name makes the dictionary lookup throw ArgumentNullException.
        /// </summary>
        public Dictionary<string, string> Get(string dbname)
        {
            Dictionary<string, string> value = null;
            if (_apiInfo.TryGetValue(dbname, out value))
            {
                return value;
            }
            return null;
        }
    }
}
