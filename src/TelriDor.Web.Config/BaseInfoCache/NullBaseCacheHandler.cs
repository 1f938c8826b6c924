/*
 * Handler that caches nothing. Its loads do nothing, its lookups return a new empty dictionary
 * each time, and attaching returns the given table untouched. Its key config is a new config with
 * nothing assigned.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Models.BaseInfoCache;
using System.Data;

namespace TelriDor.Web.Config.BaseInfoCache
{
    /// <summary>
    /// 空基础信息缓存生成器
    /// </summary>
    public class NullBaseCacheHandler : IBaseCacheHandler
    {
        public void FullLoadToCache(BaseInfoCacheConfiguration args, bool existsReRefresh = false)
        {
        }

        public DataTable AttachBaseInfoToDataTable(DataTable dt, BaseInfoCacheExpanedParams baseInfo, int batchSize = 2000)
        {
            // The caller's own DataTable instance comes back, with no columns or rows added.
            return dt;
        }

        public IDictionary<string, IDictionary<string, object>> GetExpandData(BaseInfoCacheExpanedParams baseInfo, bool isExpandColumnDisplay = false, int batchSize = 2000)
        {
            return new Dictionary<string, IDictionary<string, object>>();
        }

        public void PartLoadToCache(BaseInfoCacheConfiguration args, IList<string> primaryKeyValues)
        {
        }

        public IDictionary<string, IDictionary<string, object>> GetExpandDataOriginal(BaseInfoCacheConfiguration args, IList<string> primaryKeyValues, int singleSize = 2000)
        {
            return new Dictionary<string, IDictionary<string, object>>();
        }

        public BaseCacheConfig PrimaryKeyName()
        {
            return new BaseCacheConfig();
        }
    }
}
