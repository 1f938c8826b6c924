/*
 * Loads rows of a base-information table from the database into one Redis hash per handler and
 * tenant, then reads them back to enrich key lookups or DataTables. Each hash is named by GetKey.
 * It keeps the column-to-type header under field "-1" and one field per row, named by that row's
 * trimmed primary key value; subclasses supply the full and per-key queries. FullLoadToCache and
 * PartLoadToCache fill the hash. GetExpandData, GetExpandDataOriginal and
 * AttachBaseInfoToDataTable first read through HMGet, then pass the keys that missed to
 * CacheActionWithDB, which queries the database and writes those rows back to the hash. Key lists
 * bound for the database are trimmed, deduplicated and restricted to numeric strings by
 * DistinctPrimaryValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Caching.Redis;
using TelriDor.Web.Models.BaseInfoCache;
using System.Data;
using JalviTec.Standard.Extensions;

namespace TelriDor.Web.Config.BaseInfoCache;

/// <summary>
/// 从数据库查询基础信息表数据存储进Redis
/// </summary>
public abstract class AbstractBaseCacheHandler<TConfig>(TConfig config) : IBaseCacheHandler where TConfig : BaseCacheConfig
{
    /// <summary>
    /// redis HashName 存储字段
    /// </summary>
    protected const string columnNameStoreFiledKey = "-1";

    /// <summary>
    /// Supplies the hash name segment (Name) and the primary key column (PrimaryKey) used to
    /// identify rows when loading and reading the cache.
    /// </summary>
    protected readonly TConfig _config = config;
    /// <summary>
    /// 根据数据库查询基础信息全部类别数据
    /// </summary>
    protected abstract IDataReader GetFullDataFromDb(IDbContext dbContext, BaseInfoCacheConfiguration args);
    
    /// <summary>
    /// 根据数据库查询指定id对应的基础信息全部类别数据 单次执行不能过载
    /// </summary>
    protected abstract IDataReader? GetPartDataFromDb(IDbContext dbContext, BaseInfoCacheConfiguration args, IList<string> primaryKeyValues);

    /// <summary>
    /// Builds the hash name from trimmed parts, leaving out the prefix and its colon when Prefix is
    /// blank. Prefix " app ", MasterDBName "Main", TenantId "7" and Name "Item" give
    /// "app:Main:7:Item", and a blank Prefix gives "Main:7:Item". Every loader and reader here
    /// derives the name the same way, so one tenant's writes and reads meet in one hash.
    /// </summary>
    protected string GetKey(BaseInfoCacheConfiguration args)
    {
        var tmp = string.IsNullOrWhiteSpace(args.Prefix.Trim()) ? "" : args.Prefix.Trim() + ":";
        return $"{tmp}{args.MasterDBName.Trim()}:{args.TenantId.Trim()}:{_config.Name.Trim()}";
    }

    /// <summary>
    /// 当前类涉及的数据主键名称
    /// </summary>
    public BaseCacheConfig PrimaryKeyName()
    {
        // Returns the whole configuration object, not only the key name.
        return _config;
    }

    #region 实现方法

    /// <summary>
    /// 根据指定的主键值列表 部分加载基础信息表数据到Redis覆盖写入
    /// </summary>
    /// <param name="args">配置参数</param>
    /// <param name="primaryKeyValues">指定主键值列表</param>
    public void PartLoadToCache(BaseInfoCacheConfiguration args, IList<string> primaryKeyValues)
    {
        var cacheKey = GetKey(args);
        // The context is disposed when the method returns, after all rows have been read and
        // queued.
        using var dbContext = new DbContext(args.AccountConnectionString);
        // Blank and non-numeric values are dropped before the subclass query runs; a null reader
        // means there is nothing to load and leaves Redis untouched.
        var reader = GetPartDataFromDb(dbContext, args, DistinctPrimaryValue(primaryKeyValues));
        if (reader == null)
        {
            return;
        }

        var headerColumns = reader.GetHeaderColumns();
        if (RedisPipelineQueue.Exists(columnNameStoreFiledKey))
        {
            RedisPipelineQueue.Add(cacheKey, columnNameStoreFiledKey, headerColumns);
        }
        // Rows are queued to the hash in batches of up to 100, each under its trimmed primary key
        // value.
        AddRowData(reader, cacheKey, headerColumns);
    }

    /// <summary>
    /// 建立主键set并去重可空 
    /// </summary>
    protected IList<string> DistinctPrimaryValue(IList<string> ids)
    {
        // Null or empty input yields a new empty list rather than null, so callers can loop over
        // the result directly.
        if (ids == null || ids.Count <= 0)
        {
            return new List<string>();
        }

        var set = new HashSet<string>(ids.Count);
        foreach (var id in ids)
        {
            var trimmedId = id?.Trim();
            // Only values that parse as decimal survive, and duplicates are removed by exact
            // trimmed text. [" 12", "12", "abc", null, "12.0"] becomes "12" and "12.0", because
            // those two strings differ even though the numbers are equal.
            if (!string.IsNullOrWhiteSpace(trimmedId) && decimal.TryParse(trimmedId, out var numericId))
            {
                set.Add(trimmedId);
            }
        }
        return new List<string>(set);
    }

    /// <summary>
    /// 批量写入数据
    /// </summary>
    private void AddRowData(IDataReader reader
        , string cacheKey, IDictionary<string, string> columnMetaList)
    {
        // The reader must expose the configured PrimaryKey column; its ordinal is looked up once
        // before the loop and reused for every row.
        var primaryKeyOrdinal = reader.GetOrdinal(_config.PrimaryKey);
        if (primaryKeyOrdinal < 0)
        {
            throw new ArgumentException($"主键列 {_config.PrimaryKey} 不存在");
        }

        var pipeBatch = new Dictionary<string, object>();
        var count = 0;
        while (reader.Read())
        {
            count++;
            // Rows with a DBNull, null or blank primary key are skipped, because the key becomes
            // the hash field name.
            if (reader.IsDBNull(primaryKeyOrdinal))
            {
                continue;
            }

            var primaryValue = reader[primaryKeyOrdinal];
            if (primaryValue == null)
            {
                continue;
            }

            var primaryKeyStr = primaryValue.ToString()?.Trim() ?? "";
            if (string.IsNullOrEmpty(primaryKeyStr))
            {
                continue;
            }

            var id = primaryKeyStr ?? "";

            var rowData = reader.GetRowData(columnMetaList);
            // Entries are keyed by id, so a key repeated within one batch keeps only the last row
            // read.
            pipeBatch[id] = rowData;

            // 批量处理
            if (pipeBatch.Count >= 100)
            {
                // Once 100 distinct ids are collected, the batch goes to AddBatch and is cleared,
                // so the dictionary never holds more than 100 rows.
                RedisPipelineQueue.AddBatch(cacheKey, pipeBatch);
                pipeBatch.Clear();
            }
        }

        // 处理剩余数据
        if (pipeBatch.Count > 0)
        {
            RedisPipelineQueue.AddBatch(cacheKey, pipeBatch);
            pipeBatch.Clear();
        }
    }

    /// <summary>
    /// CacheAction 全量加载基础信息表数据到Redis覆盖写入
    /// </summary>
    /// <param name="args">配置参数</param>
    /// <param name="existsReRefresh">存在是否重新刷新</param>
    public void FullLoadToCache(BaseInfoCacheConfiguration args, bool existsReRefresh = false)
    {
        var cacheKey = GetKey(args);
        // Without existsReRefresh, an existing hash is left as it is and no database query runs;
        // passing true reloads it even when the hash exists.
        if (!existsReRefresh && RedisPipelineQueue.Exists(cacheKey))
        {
            return;
        }
        //先初始化dapper
        using var dbContext = new DbContext(args.AccountConnectionString);
        // A null reader returns before anything is written.
        var reader = GetFullDataFromDb(dbContext, args);
        if (reader == null)
        {
           return;
        }
        var headerColumns = reader.GetHeaderColumns();
       
        // The header goes to field "-1" before the rows; AttachBaseInfoToDataTable reads it there
        // to choose column types.
        RedisPipelineQueue.Add(cacheKey, columnNameStoreFiledKey, headerColumns);
        AddRowData(reader, cacheKey, headerColumns);
    }

    /// <summary>
    /// 批次查询主键-安全封装
    /// </summary>
    public static DataRow[] SafeSelectByPrimaryKey(DataTable dt, string primaryKeyName, object primaryKeyValue)
    {
        if (dt == null)
        {
            throw new ArgumentNullException(nameof(dt), "待查询的DataTable不能为空");
        }

        // 空值/空白主键 校验
        if (string.IsNullOrWhiteSpace(primaryKeyName))
        {
            throw new ArgumentException("主键列名不能为空或空白", nameof(primaryKeyName));
        }

        // 列存在校验（避免 ColumnName 异常）
        if (!dt.Columns.Contains(primaryKeyName))
        {
            throw new ArgumentException($"DataTable中不存在名为「{primaryKeyName}」的列", nameof(primaryKeyName));
        }

        /*#####类型安全  #####*/
        // ① 处理 primaryKeyValue 为 DBNull / null 的情况

        if (primaryKeyValue == null || primaryKeyValue == DBNull.Value)
        {
            // A null or DBNull search value matches rows whose key column is null, without
            // conversion, since DBNull cannot be changed to the column type.
            return dt.AsEnumerable()
                     .Where(row => row.IsNull(primaryKeyName)) // 包含 DBNull.Value
                     .ToArray();
        }


        // ② 自动类型匹配 与 转换【可根据列 DataType 转换比较值】

        try
        {
            var columnType = dt.Columns[primaryKeyName].DataType;
            // The value is converted to the column's DataType so object.Equals compares like
            // types. The string "42" against an Int32 column becomes 42 and matches rows holding
            // 42, whereas the unconverted string would match nothing.
            var convertedValue = Convert.ChangeType(primaryKeyValue, columnType);

            return dt.AsEnumerable()
                     .Where(row => !row.IsNull(primaryKeyName)
                                && object.Equals(row[primaryKeyName], convertedValue))
                     .ToArray();
        }
        catch (Exception ex)
        {
            // Conversion failures, such as "abc" for an Int32 column, are rethrown as
            // InvalidOperationException with the key name and value in the message and the
            // original exception as inner exception.
            throw new InvalidOperationException(
                $"查询主键「{primaryKeyName} = {primaryKeyValue}」时发生错误：{ex.Message}", ex);
        }
    }

    /// <summary>
    /// 拓展化信息, 拓展化信息 拆出 类别 和 主键
    /// </summary>
    public virtual DataTable AttachBaseInfoToDataTable(DataTable dt, BaseInfoCacheExpanedParams? baseInfo, int batchSize = 2000)
    {
        //材料信息
        if (dt == null || dt.Rows.Count <= 0)
        {
            // A null or empty table comes back unchanged, as does a request without a key name,
            // values or expand columns.
            return dt;
        }

        if (baseInfo == null || string.IsNullOrWhiteSpace(baseInfo?.PrimaryKeyName)
                         || baseInfo?.QueryPrimaryValues?.Count <= 0 || baseInfo?.ExpandColumn?.Count <= 0
           )
        {
            return dt;
        }

        var primaryKeyName = baseInfo.PrimaryKeyName; //boxId、itemNo、itemID
        // Distinct compares untrimmed text; trimming happens later, when primaryValues is built.
        var queryPrimaryValues = baseInfo.QueryPrimaryValues.Distinct();
        var baseInfoTypeName = baseInfo.TypeName ?? string.Empty;
        var expandColumn = baseInfo.ExpandColumn;
        // The hash name comes from the caller's InfoCacheConfiguration, so the table is enriched
        // from that tenant's cache.
        var k = GetKey(baseInfo.InfoCacheConfiguration);
        // Only expand columns whose prefixed name the table does not already have, compared without
        // case, are added; columns already present keep their values and type.
        var existsColumn = expandColumn.Where(pre => !dt.Columns.Cast<DataColumn>().Any(s => s.ColumnName.ToLowerInvariant() == (baseInfoTypeName + "_" + primaryKeyName + "_" + pre).ToLowerInvariant()));
        // The column-to-type map is read from hash field "-1", where the loaders write the header.
        var hash = RedisPipelineQueue.HashGet<Dictionary<string, string>?>(k, columnNameStoreFiledKey);
        // Keeps the header entries whose names match, ignoring case, an expand column still
        // missing from the table. A missing header yields an empty set, so no columns are added.
        var isSelectColumn = hash?.Where(pre => existsColumn.Any(p => string.Equals(p, pre.Key, StringComparison.InvariantCultureIgnoreCase)));
        isSelectColumn ??= new Dictionary<string, string>();

        foreach (var it in isSelectColumn)
        {
            byte[] utf8Bytes = System.Text.Encoding.UTF8.GetBytes(it.Key.Trim());
            var colunmName = System.Text.Encoding.UTF8.GetString(utf8Bytes);
            var fullTypeName = it.Value;
            // Each column gets the type named in the header, or object when that name is empty or
            // Type.GetType cannot resolve it.
            Type type = !string.IsNullOrEmpty(fullTypeName)
                                ? Type.GetType(fullTypeName) ?? typeof(object)
                                : typeof(object);

            // Added columns are named TypeName_PrimaryKeyName_field: type "mat", key "itemNo" and
            // field "Name" give "mat_itemNo_Name".
            var columnName = baseInfoTypeName + "_" + primaryKeyName + "_" + colunmName;
            if (!dt.Columns.Contains(columnName))
            {
                dt.Columns.Add(columnName, type);
            }
        }

        var primaryValues = queryPrimaryValues.Where(x => !string.IsNullOrEmpty(x?.Trim()))
            .Select(x => x.Trim())
            .ToList();
        if (primaryValues.Count == 0)
        {
            return dt;
        }
        // Groups table rows by the trimmed text of their key column, with null and DBNull under
        // "[NULL]", so one cached record fills every row that shares its key. The table must
        // contain a column named PrimaryKeyName; an Int32 value 12 is looked up as "12".
        var primaryToRows = dt.AsEnumerable().ToLookup(r =>
        {
            var value = r[primaryKeyName];
            if (value == null || value == DBNull.Value)
            {
                // 定义空值使用的默认值
                return "[NULL]";
            }

            return value.ToString().Trim();
        });
        var hitCacheId = new List<string>();

        for (var i = 0; i < primaryValues.Count; i += batchSize)
        {
            //0批量获取数据
            var batch = primaryValues.Skip(i).Take(batchSize).ToList().ToArray().Where(pre => pre != null && pre != "0").ToList();
            // HMGet fetches the whole batch of fields from the hash in one call; null entries are
            // dropped, and a batch with no hits is skipped.
            var getData = RedisPipelineQueue.HMGet<Dictionary<string, RedisValueWrapper>>(k, batch);
            //0.1 寻找到的键值key
            if (getData == null || !(getData.Where(item => item != null)?.ToArray() is { } args) || args.Count() <= 0)
            {
                continue;
            }

            // 正确执行内层循环，先判断条件再增加连接列
            foreach (var item in args)
            {
                if (!item.ContainsKey(_config.PrimaryKey))
                {
                    continue;
                }

                // The id is read from the cached record's own primary key field, not from the
                // requested value, and that text must equal a lookup key for any rows to be
                // filled.
                var primaryID = item[_config.PrimaryKey].ValueContent;
                // Counted as a hit even when no table row matches, so this id will not be queried
                // from the database.
                hitCacheId.Add(primaryID);

                var rows = primaryToRows[primaryID];
                if (rows == null || rows.Count() <= 0)
                {
                    continue;
                }

                //取值 前提
                var tmp = item.Where(item => expandColumn.Any(pre => pre.Equals(item.Key, StringComparison.InvariantCultureIgnoreCase))); // 1、在Hash列里 2、有要拓展的字段
                if (tmp is not { } || !(tmp.Count() > 0))
                {
                    continue;
                }

                foreach (var row in rows)
                {
                    foreach (var pair in tmp)
                    {
                        if (!expandColumn.Any(pre => pre.Equals(pair.Key, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            continue;
                        }

                        var columnName = baseInfoTypeName + "_" + primaryKeyName + "_" + pair.Key;
                        // The target column must already exist. A cached field that matches an
                        // expand column but had no type entry under "-1" is not added above, and
                        // writing to it throws.
                        row[columnName] = pair.Value.GetOriginalValue();
                    }
                }
            }
        }

        primaryToRows = null; // 主动断开引用 映射关系 
        // Requested values are compared as exact strings against the hits; the ones not found go
        // to the database with the same batch size.
        var needSelectDB = queryPrimaryValues.Except(hitCacheId).ToList();

        //deal
        var param = new BaseInfoCacheExpanedParams
        {
            ExpandColumn = expandColumn,
            PrimaryKeyName = primaryKeyName,
            QueryPrimaryValues = needSelectDB,
            TypeName = baseInfoTypeName,
            InfoCacheConfiguration = baseInfo.InfoCacheConfiguration
        };
        // Returns the same table instance, now filled from both cache and database.
        return BaseInfoPopulateWithDB(dt, param, batchSize);
    }

    /*********************************************************/

    /// <summary>
    /// 查询数据库填充到表格
    /// </summary>
    protected virtual DataTable BaseInfoPopulateWithDB(DataTable dt, BaseInfoCacheExpanedParams baseInfo, int batchSize = 20000)
    {
        // Returns the table untouched when there is no connection string, no expand column or no
        // key name.
        if (string.IsNullOrWhiteSpace(baseInfo?.InfoCacheConfiguration?.AccountConnectionString)
            || baseInfo?.ExpandColumn.Count <= 0 || string.IsNullOrWhiteSpace(baseInfo?.PrimaryKeyName)
           )
        {
            return dt;
        }

        var queryPrimaryValues = baseInfo?.QueryPrimaryValues?.Where(x => !string.IsNullOrEmpty(x?.Trim()))
            .Select(x => x.Trim())
            .ToList();
        var k = GetKey(baseInfo.InfoCacheConfiguration);
        // Same row grouping as in AttachBaseInfoToDataTable, keyed by the trimmed text of the key
        // column.
        var keyToRows = dt.AsEnumerable().ToLookup(r =>
        {
            var value = r[baseInfo.PrimaryKeyName];
            if (value == null || value == DBNull.Value)
            {
                // 定义空值使用的默认值
                return "[NULL]";
            }

            return value.ToString().Trim();
        });
        // The callback fills the matching rows as each database row is read and returns an empty
        // dictionary. CacheActionWithDB therefore collects nothing, and only the changes to dt and
        // the Redis writes remain.
        CacheActionWithDB(baseInfo?.InfoCacheConfiguration, baseInfo.PrimaryKeyName, queryPrimaryValues, batchSize, (id, data) =>
        {
            var rows = keyToRows[id];
            if (rows == null || rows.Count() <= 0)
            {
                return new Dictionary<string, object>();
            }

            foreach (var row in rows)
            {
                foreach (var pair in baseInfo?.ExpandColumn)
                {
                    // The expand column is matched to a database field ignoring case; the value
                    // goes into the column built from the expand column's own spelling, which must
                    // already exist.
                    if (data.ContainsKeyIgnoreCase(pair, out var key))
                    {
                        var columnName = baseInfo?.TypeName + "_" + baseInfo.PrimaryKeyName + "_" + pair;
                        row[columnName] = data[key].GetOriginalValue();
                    }
                }
            }

            return new Dictionary<string, object>();
        });
        return dt;
    }

    /// <summary>
    /// 获取扩展数据 拆出 类别 和 主键
    /// </summary>
    public virtual IDictionary<string, IDictionary<string, object>> GetExpandData(BaseInfoCacheExpanedParams baseInfo, bool isExpandColumnDisplay = false, int batchSize = 2000)
    {
        if (baseInfo != null)
        {
            // A blank PrimaryKeyName is filled through EmptyToValue with the configured PrimaryKey
            // before validation; this changes the caller's object.
            baseInfo.PrimaryKeyName = baseInfo.PrimaryKeyName.EmptyToValue(_config.PrimaryKey);
        }

        if (baseInfo == null || string.IsNullOrWhiteSpace(baseInfo?.PrimaryKeyName)
                             || baseInfo?.QueryPrimaryValues?.Count <= 0 || baseInfo?.ExpandColumn?.Count <= 0
        )
        {
            return new Dictionary<string, IDictionary<string, object>>();
        }

        var primaryKeyName = baseInfo.PrimaryKeyName; //boxId、itemNo、itemID
        var queryPrimaryValues = baseInfo.QueryPrimaryValues;
        var baseInfoTypeName = baseInfo.TypeName ?? string.Empty;
        var expandColumn = baseInfo.ExpandColumn;
        var k = GetKey(baseInfo.InfoCacheConfiguration);
        // Cache pass: each cached record is reduced to its expand columns. Keys come from
        // ToLowerTrim of the field name, or from TypeName_PrimaryKeyName_column with the expand
        // column's spelling when isExpandColumnDisplay is set. Expand column "Name", field "NAME",
        // type "mat" and key "itemNo" give "mat_itemNo_Name". Records with no matching field are
        // left out of the result but still count as hits.
        var cacheResult = CacheAction(baseInfo.InfoCacheConfiguration, primaryKeyName, queryPrimaryValues, batchSize, (primaryID, getData) =>
        {
            var result = new Dictionary<string, object>(); //小字典
            foreach (var item in getData)
            {
                var columnName = expandColumn.Where(Predicate => Predicate.Equals(item.Key, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (string.IsNullOrEmpty(columnName))
                {
                    continue;
                }

                var outputKey = item.Key.ToLowerTrim();
                if (isExpandColumnDisplay)
                {
                    outputKey = baseInfoTypeName + "_" + primaryKeyName + "_" + columnName;
                }

                result[outputKey] = item.Value.GetOriginalValue();
            }

            return result;
        });

        var data = cacheResult.dicValues ?? new Dictionary<string, IDictionary<string, object>>();
        var hitCacheId = cacheResult.removeKeys ?? new List<string>();
        // Requested values not returned as hits, compared as exact strings, are loaded from the
        // database, which also writes them to the hash.
        var needSelectDB = queryPrimaryValues.Except(hitCacheId).ToList();

        //deal
        var param = new BaseInfoCacheExpanedParams
        {
            ExpandColumn = expandColumn,
            PrimaryKeyName = primaryKeyName,
            QueryPrimaryValues = needSelectDB,
            TypeName = baseInfoTypeName,
            InfoCacheConfiguration = baseInfo.InfoCacheConfiguration
        };
        // Applies the same projection to the rows read from the database.
        var dt = CacheActionWithDB(baseInfo.InfoCacheConfiguration, primaryKeyName, needSelectDB, batchSize, (primaryID, getData) =>
        {
            var result = new Dictionary<string, object>(); //小字典
            foreach (var item in getData)
            {
                var columnName = expandColumn.Where(Predicate => Predicate.Equals(item.Key, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (string.IsNullOrEmpty(columnName))
                {
                    continue;
                }

                var outputKey = item.Key.ToLowerTrim();
                if (isExpandColumnDisplay)
                {
                    outputKey = baseInfoTypeName + "_" + primaryKeyName + "_" + columnName;
                }
                result[outputKey] = item.Value.GetOriginalValue();
            }

            return result;
        });
        return data.Concat(dt) //数据连接起来
                   .GroupBy(kvp => kvp.Key)  //按key分组去重
                   .ToDictionary(group => group.Key, group => group.Last().Value);
        // 后面的键值对会替换前面的 走DB更新缓存优先级高 
    }

    /// <summary>
    /// 获取扩展数据 1、拆出 类别 和 主键 2、剔除已查询到数据的key
    /// </summary>
    public IDictionary<string, IDictionary<string, object>> GetExpandDataOriginal(BaseInfoCacheConfiguration args, IList<string> primaryKeyValues, int singleSize = 2000)
    {
        // Returns an empty map when the configuration, its connection string or its MasterDBName
        // is missing.
        if (args == null || args.AccountConnectionString.IsNullOrWhiteSpace() || args.MasterDBName.IsNullOrWhiteSpace())
        {
            return new Dictionary<string, IDictionary<string, object>>();
        }

        GetKey(args);
        // With no callback, CacheAction returns every cached field of each record, keyed through
        // ToLowerTrim.
        var cacheResult = CacheAction(args, _config.PrimaryKey, primaryKeyValues, singleSize, null);
        var data = cacheResult.dicValues ?? new Dictionary<string, IDictionary<string, object>>();
        var hitCacheId = cacheResult.removeKeys ?? new List<string>();
        var needSelectDB = primaryKeyValues.Except(hitCacheId).ToList();
        // Misses are loaded from the database with the same default projection and written back to
        // the hash.
        var dt = CacheActionWithDB(args, _config.PrimaryKey, needSelectDB, singleSize, null);
        return data.Concat(dt) //数据连接起来
                   .GroupBy(kvp => kvp.Key)  //按key分组去重
                   .ToDictionary(group => group.Key, group => group.Last().Value);
        // 后面的键值对会替换前面的 走DB更新缓存优先级高 
    }

    /// <summary>
    /// 批量读取Redis数据 可能会很大，批量执行
    /// </summary>
    private (IDictionary<string, IDictionary<string, object>> dicValues, List<string> removeKeys) CacheAction(
        BaseInfoCacheConfiguration args,
        string primaryKey,
        IList<string> primaryKeyValues,
        int singleSize = 2000,
        Func<string, IDictionary<string, RedisValueWrapper>, IDictionary<string, object>>? fun = null
    )
    {
        // The result maps each id to its projected fields; hit ids are collected separately so
        // callers can tell which keys still need the database.
        var result = new Dictionary<string, IDictionary<string, object>>();
        var resultModel = new Dictionary<string, IDictionary<string, object>>();
        var listModel = new List<string>();
        var k = GetKey(args);
        /*###去重#及集合内部主键可空###*/
        var distinctPrimaryKeyValues = DistinctPrimaryValue(primaryKeyValues);
        // When no value survives filtering, no Redis call is made.
        if (distinctPrimaryKeyValues.Count == 0)
        {
            return (resultModel, listModel);
        }

        for (var i = 0; i < distinctPrimaryKeyValues.Count; i += singleSize)
        {
            // Slices the deduplicated numeric values into groups of singleSize and drops "0", so
            // each HMGet request stays bounded. 4500 values with singleSize 2000 give batches of
            // 2000, 2000 and 500.
            var batch = distinctPrimaryKeyValues.Skip(i).Take(singleSize).ToList().ToArray().Where(pre => pre != null && pre != "0").ToList();
            var getData = RedisPipelineQueue.HMGet<Dictionary<string, RedisValueWrapper>>(
                k
                , batch
                );
            if (getData is not { } getDataNotNull || !(getDataNotNull.Where(item => item != null)?.ToArray() is { } items) || items.Count() <= 0)
            {
                continue;
            }

            foreach (var item in items)
            {
                // A record without the configured PrimaryKey field cannot be tied to an id and is
                // ignored.
                if (item == null || !item.ContainsKey(_config.PrimaryKey))
                {
                    continue;
                }

                var key = item[_config.PrimaryKey].ValueContent;
                // Recorded as a hit before projection, so a record that projects to nothing is
                // still not sent to the database.
                listModel.Add(key);
                IDictionary<string, object> o = new Dictionary<string, object>();
                if (fun != null)
                {
                    // A callback result replaces the default projection; null or empty results are
                    // not stored.
                    o = fun(key, item);
                    if (o != null && o.Count > 0)
                    {
                        result[key] = o;
                    }

                    continue;
                }

                if (item != null && item.Count > 0) //默认输出
                {
                    foreach (var item1 in item)
                    {
                        // The default projection copies every field, keyed through ToLowerTrim and
                        // converted with GetOriginalValue.
                        var key1 = item1.Key.ToLowerTrim();
                        o[key1] = item1.Value.GetOriginalValue();
                    }

                    if (o != null && o.Count > 0)
                    {
                        result[key] = o;
                    }
                }
            }
        }


        return (result, listModel);
    }

    /// <summary>
    /// Queries the database for the given values in batches, writes each row back to the Redis
    /// hash, and returns the rows projected by fun or, without a callback, with all header columns.
    /// </summary>
    protected virtual IDictionary<string, IDictionary<string, object>> CacheActionWithDB(
        BaseInfoCacheConfiguration baseInfo,
        string primaryKey,
        IList<string> queryPrimaryValues,
        int batchSize = 20000,
        Func<string, IDictionary<string, RedisValueWrapper>, IDictionary<string, object>>? fun = null
    )
    {
        IDictionary<string, IDictionary<string, object>> result = new Dictionary<string, IDictionary<string, object>>();
        if (string.IsNullOrWhiteSpace(baseInfo?.AccountConnectionString) || string.IsNullOrWhiteSpace(primaryKey))
        {
            return result;
        }

        var key = GetKey(baseInfo);

        /*###去重#及集合内部主键可空###*/
        var distinctPrimaryKeyValues = DistinctPrimaryValue(queryPrimaryValues);
        for (var i = 0; i < distinctPrimaryKeyValues.Count; i += batchSize)
        {
            var batch = distinctPrimaryKeyValues.Skip(i).Take(batchSize).ToList();

            // A new context is opened for each batch and disposed at the end of that iteration.
            using var dbContext = new DbContext(baseInfo?.AccountConnectionString);
            var reader = GetPartDataFromDb(dbContext, baseInfo, batch);
            if (reader == null)
            {
                // A null reader ends the whole method, so later batches are not queried and only
                // the rows gathered so far are returned.
                return result;
            }

            var headerColumns = reader.GetHeaderColumns();
            // The header is rewritten to field "-1" for each batch, so the hash carries the column
            // types that AttachBaseInfoToDataTable uses.
            RedisPipelineQueue.Add(key, columnNameStoreFiledKey, headerColumns);

            // Rows are matched by the configured PrimaryKey, not by the primaryKey argument, which
            // is only checked for blankness.
            var fieldOrdinal = reader.GetOrdinal(_config.PrimaryKey); // 字段主键 boxId、itemNo、keeper
            if (fieldOrdinal < 0)
            {
                return result;
            }

            while (reader.Read())
            {
                if (reader.IsDBNull(fieldOrdinal))
                {
                    continue; // 无效字段ID记录
                }

                var fieldID = reader[fieldOrdinal]?.ToString()?.Trim() ?? string.Empty;
                if (string.IsNullOrEmpty(fieldID))
                {
                    continue; // 字段ID为空记录
                }

                var id = fieldID ?? "";
                var rowData = reader.GetRowData(headerColumns);
                // Each row is queued to the hash on its own, under its trimmed key, so later cache
                // reads find it.
                RedisPipelineQueue.Add(key, id, rowData);
                IDictionary<string, object> processedData = new Dictionary<string, object>();
                if (fun != null)
                {
                    // With a callback, its result is the only output for the row; empty results
                    // are left out.
                    processedData = fun(fieldID, rowData);
                    if (processedData != null && processedData.Count > 0)
                    {
                        result[fieldID] = processedData;
                    }

                    continue;
                }

                // The default output lists every header column, keyed through ToLowerTrim and read
                // from the row data under that same key.
                foreach (var kvc in headerColumns)
                {
                    var key1 = kvc.Key.ToLowerTrim();
                    processedData[key1] = rowData[key1].GetOriginalValue();
                }

                if (processedData != null && processedData.Count > 0)
                {
                    result[fieldID] = processedData;
                }
            }
        }

        return result;
    }

    #endregion
}
