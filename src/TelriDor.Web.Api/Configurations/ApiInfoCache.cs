/*
 * Keeps a process-wide cache of ApiInfoDto records in one static ConcurrentDictionary and fills it
 * from the FxMaster database. GetOrUpdate reads the cache under a company_account_appId key. On a
 * miss it finds the company id, then the account's database name, then reads that database's
 * Api_Info row and caches it. UpdateAppInfo runs the same lookup without checking the cache first.
 * LoadAllAppInfo bulk-loads the FMD_ApiInfo table keyed by its AppID column, and two helpers query
 * an account database by name without touching the cache.
 */
using TelriDor.Web.Api.Dto;
using TelriDor.DbConnection;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace TelriDor.Web.Api.Configurations
{
    /// <summary>
    /// 存储Api信息
    /// </summary>
    public class ApiInfoCache
    {
        /// <summary>
        /// Shared by every thread in the process; each key holds the last record written for it.
        /// </summary>
        private static ConcurrentDictionary<string, ApiInfoDto> _storeAppID;

        static ApiInfoCache()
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
                    // Each row is stored under its AppID, so a later row with the same AppID
                    // overwrites an earlier one, and cached entries absent from the table are
                    // kept.
                    _storeAppID.AddOrUpdate(action.AppID, action, (k, v) => action);
                });
            }
        }
        private static string GetAppKey(string companyName,string accountName, string appId)
        {
            // Joins the parts with underscores, e.g. ("co", "acc", "app1") gives "co_acc_app1"; a
            // null part becomes empty, so (null, "acc", "app1") gives "_acc_app1".
            return $"{companyName}_{accountName}_{appId}";
        }

        private static string QuoteName(string name)
        {
            // Doubles each closing bracket, so a]b becomes a]]b and stays inside the [ ]
            // delimiters it is placed in; null passes through as null.
            return name?.Replace("]", "]]");
        }

        /// <summary>
        /// 获取Api信息
        /// </summary>
        /// <param name="companyName"></param>
        /// <param name="accountName"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static ApiInfoDto GetOrUpdate(string companyName, string accountName, string appId)
        {
            string appKey = GetAppKey(companyName, accountName, appId);
            ApiInfoDto apiInfoDto = Get(appKey);
            // Only non-null results are cached, so an unknown app is queried again on every call;
            // concurrent misses may each query, and the last AddOrUpdate wins.
            if (apiInfoDto == null)
            {
                apiInfoDto = query(companyName, accountName, appId);
                if (apiInfoDto != null)
                {
                    _storeAppID.AddOrUpdate(appKey, apiInfoDto, (k, v) => apiInfoDto);
                }
            }
            return apiInfoDto;
        }
        private static ApiInfoDto query(string companyName, string accountName, string appId)
        {
            using (var dal = new SqlDbContextFactory(new ConnectionStringProvider()).CreateFxMaster())
            {
                // With no company name, companyId stays 0 and the account lookup below matches
                // CompanyID 0.
                int companyId = 0;
                if (!string.IsNullOrEmpty(companyName))
                {
                    dynamic company= dal.QueryFirstOrDefault("select Id from FMD_Company where FullName=@companyName;", new { companyName });
                    if (company == null)
                        return null;
                    companyId = company.Id;
                }

                // accountName may match either the code or the name column; the first matching
                // row's dbname picks the database to read.
                dynamic account = dal.QueryFirstOrDefault("select dbname from FMD_AccountList where CompanyID=@companyId and (ACode=@accountName or AName=@accountName)", new { companyId, accountName });
                if (account == null)
                    return null;
                // A database name cannot be a query parameter, so it is spliced in as a bracketed
                // identifier while appId is passed as a parameter.
                string sql = $"select Top 1 * from [{QuoteName((string)account.dbname)}].dbo.Api_Info where AppId=@appId";
                var apiInfo = dal.Query<ApiInfoDto>(sql, new { appId }).FirstOrDefault();
                if (apiInfo == null)
                    return null;
                // Stamps the account database name onto the result so it is kept with the cached
                // entry.
                apiInfo.DBName = account.dbname;
                return apiInfo;
            }
        }

        /// <summary>
        /// 验证小程序用户id是否可用
        /// </summary>
        /// <param name="dbname"></param>
        /// <param name="userId">小程序用户</param>
        /// <returns></returns>
        public static int ValidateMiniProgramUser(string dbname, int userId)
        {
            using (var dal = new SqlDbContextFactory(new ConnectionStringProvider()).CreateFxMaster())
            {
                // Returns the matching EID, or 0 when no mini-program user has that id, since
                // QueryFirstOrDefault<int> yields default(int) when no rows come back.
                return dal.QueryFirstOrDefault<int>($"select EID from [{QuoteName(dbname)}].dbo.Sys_LoginUser where EID=@userId and IsMiniProgram = 1 ", new { userId });
            }
        }

        /// <summary>
        /// 验证账套（账套管理-系统复位）是否使用小程序  AppID 屏蔽 1 不屏蔽 0
        /// </summary>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public static int ValidateUseMiniProgram(string dbname)
        {
            using (var dal = new SqlDbContextFactory(new ConnectionStringProvider()).CreateFxMaster())
            {
                // Returns the isuseapp config value as an int, or 0 when that row is absent.
                return dal.QueryFirstOrDefault<int>($"select value from [{QuoteName(dbname)}].dbo.Sys_Userconfig where ConfigName='isuseapp'");
            }
        }

        /// <summary>
        /// 更新Api信息
        /// </summary>
        /// <param name="companyName"></param>
        /// <param name="accountName"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public static ApiInfoDto UpdateAppInfo(string companyName, string accountName, string appId)
        {
            string appKey = GetAppKey( companyName, accountName, appId);
            // Always hits the database; when the lookup fails, any existing cached entry is left
            // unchanged.
            ApiInfoDto apiInfoDto = query(companyName, accountName, appId);
            if (apiInfoDto != null)
            {
                _storeAppID.AddOrUpdate(appKey, apiInfoDto, (k, v) => apiInfoDto);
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
            // Keys may be a plain AppID from LoadAllAppInfo or a composite key from GetAppKey; a
            // null key makes ConcurrentDictionary throw ArgumentNullException.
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
            // After clearing, GetOrUpdate fills the cache again lazily from the database.
            _storeAppID.Clear();
        }
    }
}
