/*
 * Drives the cache management page. Initialize puts three things in the page context: a Redis
 * on/off label, the bindable cache list, and a per-cache key count gathered from the Redis manager
 * (only when Redis is in use) and from the memory manager. RemoveCache turns an id string into a
 * CacheAllList member and invalidates that one setting's cache. RemoveCacheAll disposes both cache
 * managers, then removes matching keys for every configured cache definition, scoped to the
 * session's account and company.
 */
using System;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Caches;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.FrameWorks.Caching.Redis;
using TelriDor.Web.FrameWorks;
namespace TelriDor.Web
{
    /// <summary>
    /// 缓存管理
    /// </summary>
    public class CacheManageList : ParamsPagerController<CacheManageListPageParam>
    {
        string cacheType = string.Empty;
        public override void Initialize()
        {
            base.Initialize();
            // Read once so the same answer drives both the label and whether Redis caches are
            // listed.
            var isUseRedisCache = RedisExts.IsUseRedisCache;
            this.Context["isRedis"] = isUseRedisCache ? "是" : "否";
            // Uses the session connection string and the current page parameters, and leaves
            // firstQuery at its default of false.
            this.Context["list"] = new CacheBindDataSource(DbConnection.ConnectionUtils.GetSessionConnectionString, base.pageParams);
            var cacheItem = new HashObjectList();
            // Redis caches are added only when Redis is in use. Memory caches below are always
            // added after them, so Redis entries come first in the list.
            if (isUseRedisCache)
            {
                foreach (var redisCache in IocInstance.Resolve<IRedisCacheManager>().GetAllCaches())
                {
                    HashObject redisCacheMap = new HashObject();
                    redisCacheMap["key"] = redisCache.Name.ToString();
                    // keycount is the size of the cache's ExistsAllKey collection at the time the
                    // page is built.
                    redisCacheMap["keycount"] = redisCache.ExistsAllKey.Count;
                    redisCacheMap["cachetype"] = "Redis";
                    cacheItem.Add(redisCacheMap);
                }
            }
            //内存缓存
            foreach (var memoryCache in IocInstance.Resolve<IMemoryCacheManager>().GetAllCaches())
            {
                HashObject memoryCacheMap = new HashObject();
                memoryCacheMap["key"] = memoryCache.Name.ToString();
                memoryCacheMap["keycount"] = memoryCache.ExistsAllKey.Count;
                memoryCacheMap["cachetype"] = "Memory";
                cacheItem.Add(memoryCacheMap);
            }
            this.Context["cacheItems"] = cacheItem;
        }
        /// <summary>
        /// 清除缓存
        /// </summary>
        [WebMethod]
        public ResultOutput RemoveCache(string id)
        {
            var result = new ResultOutput();
            CacheAllList cacheItem;
            // The non-generic-case overload is case-sensitive and accepts either a member name or
            // a numeric string. For example, "7" and "DigitConfigSetting" both select
            // DigitConfigSetting.
            if (Enum.TryParse(id, out cacheItem))
            {
                switch (cacheItem)
                {
                    case CacheAllList.DigitConfigSetting:
                        DigitConfigSetting.InvalidateCache();
                        break;
                    case CacheAllList.LimitSetting:
                        LimitSetting.InvalidateCache();
                        break;
                    case CacheAllList.MultStockSetting:
                        MulStockSetting.InvalidateCache();
                        break;
                    case CacheAllList.PriceTrackSetting:
                        PriceTrackSetting.InvalidateCache();
                        break;
                    case CacheAllList.SysDataSetting:
                        SysDataSetting.InvalidateCache();
                        break;
                    case CacheAllList.SysInfoSetting:
                        SysInfoSetting.InvalidateCache();
                        break;
                    case CacheAllList.UserConfigSetting:
                        UserConfigSetting.InvalidateCache();
                        break;
                    case CacheAllList.UserInfoSetting:
                        UserInfoSetting.InvalidateCache();
                        break;
                }
                // Success is reported after the matching setting type's InvalidateCache call
                // returns.
                result.Code = ResultCode.SUCCESS.ToString();
                return result;
            }
            else
            {
                // Reached when the id is null, empty or not a recognised name or number.
                result.Code = ResultCode.ERROR.ToString();
                result.Msg = "找不到对应的缓存ID";
                return result;
            }
        }
        /// <summary>
        /// 清除本地缓存(用于换账套时)
        /// </summary>
        [WebMethod]
        public void RemoveCacheAll()
        {
            // Enumerated as key/value pairs; only each value's CacheKey is used below.
            var cacheData = IocInstance.Resolve<ICacheDefineConfiguration>().CacheDataProvider;
            //清除缓存前，各个缓存管理器释放掉
            using (IocInstance.Resolve<IRedisCacheManager>() as IDisposable) { }
            using (IocInstance.Resolve<IMemoryCacheManager>() as IDisposable) { }
            var cacheManager = IocInstance.Resolve<ICacheDefineManager>();
            IocInstance.Log.Info("清除当前用户所有缓存,开始");
            // Each configured definition's keys are removed in turn. The start and end log lines
            // bracket the per-key log entries.
            foreach (var item in cacheData)
            {
                // Matching is limited to the current session's account id and company id, so other
                // accounts' keys under the same CacheKey are not targeted.
                cacheManager.RemoveMatchAllKey(item.Value.CacheKey, SessionManager.AccountId(), SessionManager.CompanyID);
                IocInstance.Log.Info("清除缓存：" + item.Value.CacheKey);
            }
            IocInstance.Log.Info("清除当前用户所有缓存,结束");
        }
    }
}
