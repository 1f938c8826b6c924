/*
 * Caches ApiInfoDto records from the master FMD_ApiInfo table in a static ConcurrentDictionary
 * keyed by app id. GetOrUpdate serves from the cache and falls back to a single-row query, caching
 * only rows it finds. UpdateAppInfo always re-queries and overwrites, and LoadAllAppInfo
 * bulk-loads every row. Its dictionary is separate from the one in ApiInfoCache, so entries stored
 * in one are not visible through the other.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Api.Dto;
using System.Collections.Concurrent;
using System.Linq;

namespace TelriDor.Web.Api.Configurations
{
    /// <summary>
    /// 存储Api信息
    /// </summary>
    public class ApiInfoItemsCache
    {
        private static ConcurrentDictionary<string, ApiInfoDto> _storeAppID;

        static ApiInfoItemsCache()
        {
            _storeAppID = new ConcurrentDictionary<string, ApiInfoDto>();
            _storeAppID = new ConcurrentDictionary<string, ApiInfoDto>();
        }
        /// <summary>
        /// 加载全部Api信息
        /// </summary>
        public static void LoadAllAppInfo()
        {
            using (var dal = new SqlDbContextFactory(new ConnectionStringProvider()).CreateFxMaster())
            {
                string sql = "SELECT * FROM dbo.FMD_ApiInfo ";
                var list = dal.Query<ApiInfoDto>(sql).ToList();
                list.ForEach(action =>
                {
                    // When several rows share an AppID, only the last one read stays stored.
                    _storeAppID.AddOrUpdate(action.AppID, action, (k, v) => action);
                });
            }
        }

        /// <summary>
        /// 获取Api信息
        /// </summary>
        /// <param name="appID"></param>
        /// <returns></returns>
        public static ApiInfoDto GetOrUpdate(string appID)
        {
            ApiInfoDto apiInfoDto = Get(appID);
            // A missing app is not cached, so each call for it queries the database again.
            if (apiInfoDto == null)
            {
                apiInfoDto = query(appID);
                if (apiInfoDto != null)
                {
                    _storeAppID.AddOrUpdate(appID, apiInfoDto, (k, v) => apiInfoDto);
                }
            }
            return apiInfoDto;
        }
        private static ApiInfoDto query(string appID)
        {
            using (var dal = new SqlDbContextFactory(new ConnectionStringProvider()).CreateFxMaster())
            {
                // Unlike ApiInfoCache.query, this reads only the master table, with no company or
                // account lookup and no DBName set on the result.
                string sql = "SELECT TOP 1 * FROM dbo.FMD_ApiInfo where appid=@appid ";
                var apiInfo = dal.Query<ApiInfoDto>(sql, new { appId = appID }).FirstOrDefault();
                return apiInfo;
            }
        }

        /// <summary>
        /// 更新Api信息
        /// </summary>
        /// <param name="appID"></param>
        /// <returns></returns>
        public static ApiInfoDto UpdateAppInfo(string appID)
        {
            ApiInfoDto apiInfoDto = query(appID);
            if (apiInfoDto != null)
            {
                // The key is the AppID column of the returned row rather than the appID argument,
                // so the entry is filed under the value the database holds.
                _storeAppID.AddOrUpdate(apiInfoDto.AppID, apiInfoDto, (k, v) => apiInfoDto);
            }
            return apiInfoDto;
        }

        /// <summary>
        /// 获取Api信息
        /// </summary>
        /// <param name="appID"></param>
        /// <returns></returns>
        public static ApiInfoDto Get(string appID)
        {
            // A null appID makes ConcurrentDictionary throw ArgumentNullException.
            if (_storeAppID.TryGetValue(appID, out ApiInfoDto model))
            {
                return model;
            }
            return null;
        }
        /// <summary>
        /// 移除Api信息
        /// </summary>
        /// <param name="appID"></param>
        /// <returns></returns>
        public static ApiInfoDto Remove(string appID)
        {
            ApiInfoDto model = null;
            if (_storeAppID.TryRemove(appID, out model))
            {
                return model;
            }
            return null;
        }
        /// <summary>
        /// 清空当前所有Api信息
        /// </summary>
        public static void Clear()
        {
            // After clearing, GetOrUpdate fills the cache again lazily, one app at a time.
            _storeAppID.Clear();
        }
    }
}
