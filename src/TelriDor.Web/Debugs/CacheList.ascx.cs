/*
 * Backs a debug page for a logged-in user that lists cache entries and exposes web methods to
 * inspect, invalidate and clear them. Initialize builds the listing from two sources: keys held by
 * the cache-definition manager, grouped under the names of the ClientCacheKeyItems enum, plus
 * every cache the application cache manager reports. The web methods act on one setting class, one
 * cache name, one key, the current session's tenant and company keys, or everything, and each
 * resolves its manager from the container when called. CacheBindDataSource turns the CacheAllList
 * enum, the same enum RemoveCache parses its id into, into a table of ids and names.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Caching;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Caches;
using Galbenia.Web.Caches.Configuration;
using TelriDor.Web.FrameWorks.Caching.Redis;
using System.Data;
using TelriDor.Web.Models;
using Galbenia;

namespace TelriDor.Web.Debugs
{
    /// <summary>
    /// Page controller whose tenant and company scoping comes from SessionManager, so each web
    /// method acts for the session it runs in.
    /// </summary>
    [NeedLogin]
    public class CacheList : ParamsPagerController<CacheManageListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            bool isRedis = RedisExts.IsUseRedisCache;

            // Shows the current session, user, tenant and company ids next to the listing.
            Context["sessionInfo"] =
                $"会话ID:{SessionManager.SessionID},用户ID:{SessionManager.EID}，账套ID：{SessionManager.TenantId}，公司ID：{SessionManager.CompanyID}";
            Context["isRedis"] = isRedis ? "是" : "否";
            var items = getCacheList(isRedis);

            Context["cacheItems"] = items;
        }

        //获取缓存
        private IHashObjectList getCacheList(bool isRedis)
        {
            IHashObjectList list = new HashObjectList();
            // Enum member names become the group labels, and every key from the definition manager
            // is matched against them by prefix.
            var clientKeys = Enum.GetNames(typeof(ClientCacheKeyItems)).ToList();
            var cacheDefineManager = IocInstance.Resolve<ICacheDefineManager>();
            var allKes = cacheDefineManager.GetAllCachKey();
            // Each pair's value comes from a prefix search over all keys rather than from the
            // joined group. For example, the name "UserInfo" gives the prefix "userinfo", so
            // "userinfo_1_2" lands under it. A key can appear under several names when one name's
            // lowercase form is a prefix of another's. Enum member names are unique, so
            // ToDictionary never meets a duplicate key.
            var selectList = clientKeys.GroupJoin(allKes, outkey => outkey, innerKey => innerKey,
                (pre, values) => new
                {
                    key = pre,
                    value = allKes.Where(a => a.StartsWith(pre.ToLower().Trim())).ToList()
                }).ToDictionary(key => key.key, ele => ele.value);

            // Adds one row per matched key; an enum name that matches no key produces no row.
            foreach (var item in selectList)
            {
                foreach (string key in item.Value)
                {
                    HashObject row = new HashObject();
                    row["cachename"] = item.Key.ToString();
                    row["cachekey"] = key.ToString();
                    row["cachetype"] = "Memory";
                    list.Add(row);
                }
            }


            // Adds one row per cache object with an empty key, so such a row stands for a whole
            // cache. RedisCoreCache instances are labelled redis and all others Memory.
            var caches = Galbenia.Web.App.GetService<ICacheManager>().GetAllCaches();

            foreach (var item in caches)
            {
                HashObject row = new HashObject();
                row["cachename"] = item.Name;
                row["cachekey"] = "";
                row["cachetype"] = item is RedisCoreCache ? "redis" : "Memory";
                list.Add(row);
            }

            return list;
        }

        /// <summary>
        /// 移除缓存
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput RemoveCache(string id)
        {
            ResultOutput resultOutput = new ResultOutput();

            CacheAllList id_id;

            // Enum.TryParse also accepts a numeric string such as "3" even when no member has that
            // value. That input, or any parsed member without a case below, returns SUCCESS
            // without invalidating anything.
            if (Enum.TryParse(id, out id_id))
            {
                switch (id_id)
                {
                        
                    case  CacheAllList.DigitConfigSetting:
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
                    case CacheAllList.UserConfigSetting:
                        UserConfigSetting.InvalidateCache();
                        break;
                    case CacheAllList.UserInfoSetting:
                        UserInfoSetting.InvalidateCache();
                        break;
                    case CacheAllList.SysInfoSetting:
                        SysInfoSetting.InvalidateCache();
                        break;
                       
                }

                resultOutput.Code = "SUCCESS";
                return resultOutput;
            }

            // Reached only when id is neither a CacheAllList member name nor a number, including
            // null or empty input.
            resultOutput.Code = "ERROR";
            resultOutput.Msg = "找不到对应的缓存ID";
            return resultOutput;
        }

        /// <summary>
        /// 清除所有缓存
        /// </summary>
        [WebMethod]
        public void RemoveCacheAll()
        {
            //清除redis缓存
            ((IDisposable)App.GetService<ICacheManager>()).Dispose();

            // The provider dictionary is captured before the Redis and memory managers are
            // disposed. It is iterated afterwards to clear every defined cache by its key.
            var cacheInfoConfig = IocInstance.Resolve<ICacheDefineConfiguration>();
            ConcurrentDictionary<string, CacheDataBaseData> cacheDataManager = cacheInfoConfig.CacheDataProvider;

            //清除memory中的缓存
            IDisposable cacheManager = (IDisposable)IocInstance.Resolve<IRedisCacheManager>();
            // Each resolved manager is cast to IDisposable, and the cast throws
            // InvalidCastException if the registered implementation does not implement it.
            cacheManager.Dispose();

            cacheManager = (IDisposable)IocInstance.Resolve<IMemoryCacheManager>();
            cacheManager.Dispose();

            var cacheDefineManager = IocInstance.Resolve<ICacheDefineManager>();
            IocInstance.Log.Info("清除当前用户所有缓存,开始");
            // Clear receives the dictionary key, while the log line shows the entry's CacheKey.
            foreach (var item in cacheDataManager)
            {
                cacheDefineManager.Clear(item.Key);
                IocInstance.Log.Info("清除缓存：" + item.Value.CacheKey);
            }

            IocInstance.Log.Info("清除当前用户所有缓存,结束");
        }

        /// <summary>
        /// 清除当前用户所有缓存
        /// </summary>
        [WebMethod]
        public void RemoveUserCacheAll()
        {
            IocInstance.Log.Info("清除当前用户所有缓存,开始");
            // Unlike RemoveCacheAll, this removes only keys that match each client cache-key name
            // within the session's tenant and company.
            var clientKeys = Enum.GetNames(typeof(ClientCacheKeyItems)).ToList();
            var cacheDefineManager = IocInstance.Resolve<ICacheDefineManager>();
            foreach (var item in clientKeys)
            {
                cacheDefineManager.RemoveMatchAllKey(item, SessionManager.TenantId, SessionManager.CompanyID);
                IocInstance.Log.Info("清除缓存：" + item);
            }

            IocInstance.Log.Info("清除当前用户所有缓存,结束");
        }

        /// <summary>
        /// 清除选中的缓存类
        /// </summary>
        /// <param name="row"></param>
        [WebMethod]
        public void RemoveCacheClass(IHashObject row)
        {
            // A missing or blank cachename returns without clearing or logging anything.
            string cachename = row.GetValue("cachename", "");

            if (string.IsNullOrWhiteSpace(cachename))
            {
                return;
            }

            IocInstance.Log.Info("清除当前用户所有缓存,开始");
            var cacheDefineManager = IocInstance.Resolve<ICacheDefineManager>();
            // Clears the whole named cache, not only the keys of the current tenant or company.
            cacheDefineManager.Clear(cachename);
            IocInstance.Log.Info("清除当前用户所有缓存,结束");
        }

        /// <summary>
        /// 清除选中的缓存Key
        /// </summary>
        /// <param name="row"></param>
        [WebMethod]
        public void RemoveCacheKey(IHashObject row)
        {
            string cachename = row.GetValue("cachename", "");
            string cachekey = row.GetValue("cachekey", "");

            // Both fields are required. If either is blank, the call does nothing, and because the
            // method returns void the caller gets no signal.
            if (string.IsNullOrWhiteSpace(cachename) || string.IsNullOrWhiteSpace(cachekey))
            {
                return;
            }

            var cacheDefineManager = IocInstance.Resolve<ICacheDefineManager>();

            cacheDefineManager.Remove(cachename, cachekey);
        }


        /// <summary>
        /// 获取缓存内容
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput GetCache(IHashObject row)
        {
            ResultOutput resultOutput = new ResultOutput();
            
            string cachename = row.GetValue("cachename", "");
            string cachekey = row.GetValue("cachekey", "");

            // Blank input returns an error result before any cache is read.
            if (string.IsNullOrWhiteSpace(cachename) || string.IsNullOrWhiteSpace(cachekey))
            {
                return resultOutput.ToError("缓存类型或键值不能为空");
            }

            // 只取当前公司和账套的缓存键，同 RemoveUserCacheAll 的范围
            if (!cachekey.StartsWith(IocInstance.Resolve<ICacheDefineManager>().ToCacheStartsWithKey(cachename, SessionManager.CompanyID, SessionManager.TenantId) + "_"))
            {
                // The key must start with the prefix built from this cachename, the company and
                // the tenant, followed by an underscore. A key belonging to another company or
                // tenant gets the same message as a missing cache.
                return resultOutput.ToError("缓存不存在");
            }

            IocInstance.Log.Info("清除当前用户所有缓存,开始");

            // Looked up by name in the application cache manager; a null result is reported as a
            // missing cache.
            ICache cachData = IocInstance.Resolve<ICacheManager>().GetCache(cachename);

            if (cachData == null)
            {
                return resultOutput.ToError("缓存不存在");
            }

            var value = cachData.GetOrDefault(cachekey);

            resultOutput.ToSuccess();

            // A null value still leaves the result as success, with ResultData unset.
            if (value!=null)
            {
                // Non-null values are returned as a Json.NET string, so the caller receives text
                // it must parse itself.
                resultOutput.ResultData = Newtonsoft.Json.JsonConvert.SerializeObject(value);
            }
            return resultOutput;
        }

        [WebMethod]
        public void HandGC()
        {
            // Forces an immediate blocking collection of all generations for the whole process,
            // which affects every request it serves, not only this page.
            GC.Collect();
        }
    }

    /// <summary>
    /// 绑定数据源
    /// </summary>
    [Serializable]
    public class CacheBindDataSource : MemoryDataProviderBase<CacheManageListPageParam>
    {
        /// <summary>
        /// Only forwards its arguments to the base provider.
        /// </summary>
        public CacheBindDataSource(string connectionString, CacheManageListPageParam argument, bool firstQuery = false)
            : base(connectionString, argument, firstQuery)
        {
        }

        public override void SetQueryParams(CacheManageListPageParam argument)
        {
        }

        protected override DataTable Query()
        {
            // Column order matters here: the loop types index 0, id, as int and every later column
            // as string.
            var columnNames = new List<string>();
            columnNames.Add("id");
            columnNames.Add("name");
            columnNames.Add("action");
            var dt = new DataTable();
            for (int i = 0; i < columnNames.Count; i++)
            {
                DataColumn dc = new DataColumn();
                dc.ColumnName = columnNames[i];

                if (i == 0)
                {
                    dc.DataType = typeof(int);
                }
                else
                {
                    dc.DataType = typeof(string);
                }
                dt.Columns.Add(dc);
            }

            // Adds one row per field text returned for CacheAllList. The id column holds the enum
            // value, and action holds the same fixed label on every row.
            var ss =  EnumDescriptionAttribute.GetFieldTexts(typeof (CacheAllList));
            foreach (var s in ss)
            {
                var dr = dt.NewRow();
                dr["id"] = s.EnumValue;
                dr["name"] = s.EnumText;
                dr["action"] = "移除";
                dt.Rows.Add(dr);
            }

            return dt;
        }
    }

    /// <summary>
    /// 查询参数
    /// </summary>
    [Serializable]
    public class CacheManageListPageParam : PageBaseParams
    {
    }
}
