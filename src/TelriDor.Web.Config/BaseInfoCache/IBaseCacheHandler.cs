/*
 * Defines the contract each base-info cache handler meets: load a table fully or by primary keys
 * into the cache, and read cached values back to attach to a DataTable or return as nested
 * dictionaries. Batch sizes default to 2000. PrimaryKeyName exposes the handler's column
 * configuration.
 */
using System.Collections.Generic;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Models.BaseInfoCache;

namespace TelriDor.Web.Config.BaseInfoCache
{
    /// <summary>
    /// 基础信息缓存处理
    /// </summary>
    public interface IBaseCacheHandler
    {
        /// <summary>
        /// 把基础资料转换成datatable 加载全部
        /// </summary>
        void FullLoadToCache(BaseInfoCacheConfiguration args, bool existsReRefresh = false);

        /// <summary>
        /// Adds base-info values described by baseInfo to dt, working in batches of batchSize rows,
        /// and returns a DataTable.
        /// </summary>
        DataTable AttachBaseInfoToDataTable(DataTable dt, BaseInfoCacheExpanedParams baseInfo, int batchSize = 2000);

        /// <summary>
        /// Returns the cached values for baseInfo as a map from string key to a map of field name
        /// to value. isExpandColumnDisplay is off by default.
        /// </summary>
        IDictionary<string, IDictionary<string, object>> GetExpandData(BaseInfoCacheExpanedParams baseInfo, bool isExpandColumnDisplay = false, int batchSize = 2000);

        /// <summary>
        /// 加载指定列的缓存
        /// </summary>
        /// <param name="args"></param>
        /// <param name="primaryKeyValues"></param>
        void PartLoadToCache(BaseInfoCacheConfiguration args, IList<string> primaryKeyValues);

        /// <param name="args"></param>
        /// <param name="primaryKeyValues"></param>
        /// <param name="singleSize">单次单表summary多少数据</param>
        /// <returns></returns>
        IDictionary<string, IDictionary<string, object>> GetExpandDataOriginal(BaseInfoCacheConfiguration args, IList<string> primaryKeyValues, int singleSize = 2000);

        /// <summary>
        /// 表所有列的配置
        /// </summary>
        /// <returns></returns>
        BaseCacheConfig PrimaryKeyName();
    }
}
