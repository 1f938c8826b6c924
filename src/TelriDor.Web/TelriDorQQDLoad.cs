/*
 * Loads the current session database's name/value settings from the XOP_SS_SysInfo table and
 * caches them per database name in a static dictionary shared by all instances. Load asks Get for
 * a cached entry first, queries the table only on a miss, and then stores the result, so later
 * calls return the cached dictionary without re-reading the table.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.QuanQDSDK;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web
{
    /// <summary>
    /// 轻企等接口参数
    /// </summary>
    public class TelriDorQQDLoad : IQuanQDSDKConfig, ITransientDependency
    {
        public TelriDorQQDLoad()
        {
        }

        /// <summary>
        /// 加载配置信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> Load()
        {
            string dbname = SessionManager.DataBase;
            // Get returns null on a cache miss, and that null is what triggers the database query.
            Dictionary<string, string> apiInfo = Get(dbname);
            if (apiInfo == null)
            {
                apiInfo = new Dictionary<string, string>();
                using (IDbContext db = IocManager.Instance.Resolve<IDbContextFactory>().Create())
                {
                    string sql = "select InfoName,InfoValue from XOP_SS_SysInfo";
                    foreach (SysInfo info in db.Query<SysInfo>(sql).ToList())
                    {
                        // Indexer assignment means a repeated InfoName keeps the last row's value
                        // instead of throwing.
                        apiInfo[info.InfoName] = info.InfoValue;
                    }
                    // Two threads missing at once may both query; the update delegate lets the
                    // later writer's dictionary replace the earlier one.
                    _apiInfo.AddOrUpdate(dbname, apiInfo, (k, v) => apiInfo);
                }
            }
            return apiInfo;
        }

        public Dictionary<string, string> Get(string dbname)
        {
            if (_apiInfo.TryGetValue(dbname, out Dictionary<string, string> apiInfo))
            {
                return apiInfo;
            }
            return null;
        }

        public class SysInfo
        {
            public string InfoName { get; set; }
            public string InfoValue { get; set; }
        }

        /// <summary>
        /// Static, so the cache outlives each transient instance and is keyed by database name;
        /// nothing in this class removes entries.
        /// </summary>
        private static ConcurrentDictionary<string, Dictionary<string, string>> _apiInfo = new ConcurrentDictionary<string, Dictionary<string, string>>();
    }
}
