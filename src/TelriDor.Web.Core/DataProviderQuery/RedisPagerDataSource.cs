/*
 * Serves a paged grid from Redis. The full query result is streamed into a sorted set under a
 * per-user, per-pager metadata key, and a filtered, sorted copy is rebuilt under a second key when
 * a filter, sort or report formula applies. Query parameters, filter and sort are kept in a config
 * hash, and setting new query parameters clears the saved filter and sort. When RedisClient
 * returns false, the count, list, order and filter overrides defer to the DbPagerDataSource base.
 */
using CSRedis;
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Constants;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI.Columns;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.FrameWorks.Caching.Redis;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json.Linq;
using Galbenia.Web.Models;

namespace TelriDor.Web.Core.DataProviderQuery
{
    /// <summary>
    /// 禁止开启缓存，很多查询排序以及过滤都来自于数据库缓存。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public abstract class RedisPagerDataSource<T>
        : DbPagerDataSource<T>, IPagerDataSourceRange
         where T : new()
    {

        /// <summary>
        /// Suffix of the config hash key; appendFilterConfigKey puts an underscore before it, so
        /// pager id "p1" becomes "p1__config" before the cache-key call.
        /// </summary>
        protected const string Redis_Query_Postfix = "_config";
        /// <summary>
        /// Suffix of the key for the filtered, sorted copy, joined the same way, e.g.
        /// "p1__dealresult".
        /// </summary>
        protected const string Redis_QueryData_Postfix = "_dealresult";
        protected const string Redis_Query_SetQueryParamsFiled = "setqueryparams";
        /// <summary>
        /// Config hash field holding the DataView filter expression that getFilter falls back to.
        /// </summary>
        protected const string Redis_Query_SetFilterField = "setfilter";
        /// <summary>
        /// Config hash field holding the DataView sort string; clearFilterAndOrders removes it
        /// together with the filter field.
        /// </summary>
        protected const string Redis_Query_SetOrdersFiled = "setorders";

        /// <summary>
        /// 因为历史原因，初次打开列表（未曾执行过查询），注意需要控制GetItemCount & GetItemList 方法应该返回的数据为初始化状态。
        /// </summary>
        protected bool IsFirstSkipQuery { get; set; }

        /// <summary>
        /// With firstSkipQuery left at true, GetItemCount returns 0 and GetItemList an empty list
        /// without touching Redis or the database.
        /// </summary>
        public RedisPagerDataSource(T argument, bool firstSkipQuery = true)
        {
            queryParams = argument;
            IsFirstSkipQuery = firstSkipQuery;
        }

        public override int GetItemCount()
        {
            if (IsFirstSkipQuery)
            {
                return 0;
            }
            CSRedisClient client;
            if (!RedisClient(out client))
            {
                return base.GetItemCount();
            }
            string filterKey = this.appendFilterDataKey(base.UserIdentifier, base.PagerId);
            string metadataKey = this.appendMetadataKey(base.UserIdentifier, base.PagerId);
            string sort = getSort(client);
            // With neither filter nor sort, the full metadata set is counted; otherwise the
            // filtered copy. Both count members scored 5 and above, the range GetRedisRange reads
            // rows from.
            if (string.IsNullOrWhiteSpace(getFilter(client)) && string.IsNullOrWhiteSpace(sort))
            {
                return Convert.ToInt32(client.ZCount(metadataKey, 5, decimal.MaxValue));
            }
            return Convert.ToInt32(client.ZCount(filterKey, 5, decimal.MaxValue));
        }

        /// <summary>
        /// Uses the sort built from the in-memory Orders and reads the config hash only when that
        /// is blank, so a sort saved by saveSort still applies.
        /// </summary>
        private string getSort(CSRedisClient client)
        {
            string sort = base.Orders.GetDataViewSort();
            if (string.IsNullOrWhiteSpace(sort))
            {
                var configKey = this.appendFilterConfigKey(base.UserIdentifier, base.PagerId);
                var dict = client.HGetAll<string>(configKey);
                if (dict.TryGetValue(Redis_Query_SetOrdersFiled, out var filter1))
                {
                    sort = filter1;
                }
            }
            return sort;
        }

        /// <summary>
        /// Decides whether base-info columns must be joined before sorting: with no Orders it is
        /// true whenever any sort, saved or not, exists; otherwise only if some order has
        /// BaseInfoExpand set.
        /// </summary>
        private bool getIsExistsBaseSort(CSRedisClient client)
        {
            if ((base.Orders == null) || (base.Orders.Length == 0))
            {
                return !string.IsNullOrWhiteSpace(getSort(client));
            }
            return base.Orders.ToList().Exists(pre => pre.BaseInfoExpand);
        }

        /// <summary>
        /// Same fallback as getSort: the in-memory Filter first, then the filter field saved in the
        /// config hash.
        /// </summary>
        private string getFilter(CSRedisClient client)
        {
            string filter = base.Filter.GetDataViewFilter();
            if (string.IsNullOrWhiteSpace(filter))
            {
                var configKey = this.appendFilterConfigKey(base.UserIdentifier, base.PagerId);
                var dict = client.HGetAll<string>(configKey);
                if (dict.TryGetValue(Redis_Query_SetFilterField, out var filter1))
                {
                    filter = filter1;
                }
            }
            return filter;
        }
        /// <summary>
        /// Loads the metadata set if needed, then pages either straight from it or from the
        /// filtered copy, rebuilding that copy unless its stored config already matches and no
        /// formula applies.
        /// </summary>
        public override object GetItemList(int first, int count)
        {
            if (IsFirstSkipQuery)
            {
                return new _ScriptDbItemList().Init();
            }
            CSRedisClient client;
            if (!RedisClient(out client))
            {
                return base.GetItemList(first, count);
            }

            var metadataKey = this.appendMetadataKey(base.UserIdentifier, base.PagerId);
            // Reloads the whole result when the key is absent or was written for different query
            // parameters.
            if (!client.Exists(metadataKey)
                    || !client.IsMatchQueryConfig(metadataKey, base.GetQueryParams()))
            {
                WriteDataToRedis(client, metadataKey);
            }

            string sort = getSort(client);
            bool existsBasicSort = getIsExistsBaseSort(client);

            string filter = getFilter(client);

            _ScriptDbItemList tempData = new _ScriptDbItemList().Init();
            // No filter, sort or formula, so the metadata set is paged directly in its stored
            // order.
            if (string.IsNullOrWhiteSpace(filter)
                && string.IsNullOrWhiteSpace(sort)
                && !IsExistFormula(GridExpandInfoId))
            {
                tempData = client.ReadRedisToObject(metadataKey, first, count);
                return joinBaseInfo(tempData);
            }
            else if (!string.IsNullOrWhiteSpace(filter) || !string.IsNullOrWhiteSpace(sort)
                || IsExistFormula(GridExpandInfoId))
            {
                string key = this.appendFilterDataKey(base.UserIdentifier, base.PagerId);

                // The filtered copy is reused only when built for these query parameters, filter
                // and sort and no formula must be recomputed; otherwise it is deleted and rebuilt
                // below.
                bool match = client.IsMatchQueryConfig(key, base.GetQueryParams(), filter, sort);
                if (match && !IsExistFormula(GridExpandInfoId))
                {
                    tempData = client.ReadRedisToObject(key, first, count);
                    return joinBaseInfo(tempData);
                }
                else
                {
                    client.Del(key);
                }

                // The rebuild starts from the full metadata set, so an earlier filter does not
                // narrow the next one.
                var tempDB = client.ReadAllRedisToDataTable(metadataKey);

                tempDB.RemoveScore("");

                // Base-info columns are joined only when the sort or a formula may need them,
                // before the DataView filter and sort run.
                if (!match || IsExistFormula(GridExpandInfoId))
                {
                    if (existsBasicSort || IsExistFormula(GridExpandInfoId))
                    {
                        tempDB = joinBaseInfoDataTable(tempDB);
                    }
                }

                if (IsExistFormula(GridExpandInfoId))
                {
                    // Formula values are computed into the table before the filter and sort are
                    // applied.
                    Galbenia.Web.Script.Settings.IFormulaProvider.GetReportFormulaData(tempDB, GridExpandInfoId, ColumnData);
                }

                // ToTable copies the rows passing RowFilter in Sort order before they are written
                // back.
                var view = tempDB.AsDataView();
                view.RowFilter = filter;
                view.Sort = sort;
                tempDB = view.ToTable();
                using (var reader = tempDB.CreateDataReader())
                {
                    // Recorded with the same query parameters, filter and sort that are passed to
                    // IsMatchQueryConfig above.
                    client.WriteRedisDataAll(reader, key, base.GetQueryParams(), this.ScoreName(), "", filter, sort, false);
                }
                tempData = client.ReadRedisToObject(key, first, count);
                return joinBaseInfo(tempData);
            }
            else
            {
                return joinBaseInfo(tempData);
            }
        }


        /// <summary>
        /// 拼接基本信息扩展
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        DataTable joinBaseInfoDataTable(DataTable dt)
        {
            // Null input gives an empty table; the join runs only when ShowBaseInfoExpand is on
            // and a join provider is registered, otherwise the table is returned unchanged.
            if (dt == null)
            {
                return new DataTable();
            }
            if (base.ShowBaseInfoExpand && (Settings.IGetBaseInfoExpand != null))
            {
                return Settings.IGetBaseInfoExpand.JoinBaseInfo(dt, GridExpandInfoId);
            }
            return dt;
        }


        /// <summary>
        /// 拼接基本信息扩展
        /// </summary>
        /// <param name="itemList"></param>
        /// <returns></returns>
        object joinBaseInfo(object itemList)
        {
            // Object counterpart of joinBaseInfoDataTable, applied to each page GetItemList
            // returns; null becomes an empty initialised list.
            if (itemList == null)
            {
                return new _ScriptDbItemList().Init();
            }
            if (base.ShowBaseInfoExpand && (Settings.IGetBaseInfoExpand != null))
            {
                return Settings.IGetBaseInfoExpand.JoinBaseInfo(itemList, GridExpandInfoId);
            }
            return itemList;
        }

        /// <summary>
        /// True only when the grid has report formulas, a formula provider is registered and it
        /// reports a formula for the given id.
        /// </summary>
        bool IsExistFormula(string KeyId)
        {
            return HasReportFormula
               && (Settings.IFormulaProvider != null)
               && Settings.IFormulaProvider.IsExistForumla(KeyId);
        }

        /// <summary>
        /// Wildcard over keys starting with the pager id and an underscore, covering the config and
        /// filtered-data keys.
        /// </summary>
        private string appendKeyPattern(string useridentifier, string itemid)
        {
            return GalbeniaConstants.GetPageDataSource_CacheKey(useridentifier, itemid + "_*");
        }


        private string appendFilterDataKey(string useridentifier, string itemid)
        {
            string key = itemid + "_" + Redis_QueryData_Postfix;
            return GalbeniaConstants.GetPageDataSource_CacheKey(useridentifier, key);
        }

        private string appendMetadataKey(string useridentifier, string itemid)
        {
            return GalbeniaConstants.GetPageDataSource_CacheKey(useridentifier, itemid);
        }

        private string appendFilterConfigKey(string useridentifier, string itemid)
        {
            string key = itemid + "_" + Redis_Query_Postfix;
            return GalbeniaConstants.GetPageDataSource_CacheKey(useridentifier, key);
        }

        /// <summary>
        /// Orders is assigned first so getSort sees it; with Redis the sort is saved to the config
        /// hash instead of calling the base.
        /// </summary>
        public override void SetOrders(DataOrder[] orders)
        {
            base.Orders = orders;
            CSRedisClient client;
            if (!RedisClient(out client))
            {
                base.SetOrders(orders);
                return;
            }
            this.saveSort(client, orders);
        }

        /// <summary>
        /// With Redis, a null filter returns without touching the config hash, so a previously
        /// saved filter keeps applying through getFilter.
        /// </summary>
        public override void SetFilter(DataFilter filter, DataMulFilter dataMulFilter)
        {
            base.Filter = filter;
            CSRedisClient client;
            if (!RedisClient(out client))
            {
                base.SetFilter(filter, dataMulFilter);
                return;
            }
            if (filter == null)
            {
                return;
            }
            this.saveFilter(client, filter);
        }

        /// <summary>
        /// Writes the filter's DataView expression to the config hash and refreshes that key's
        /// expiry.
        /// </summary>
        void saveFilter(CSRedisClient client, DataFilter filter)
        {
            if (client == null)
            {
                return;
            }
            if (filter == null)
            {
                this.clearFilterAndOrders(client);
                return;
            }
            var filterSql = filter.GetDataViewFilter();

            var configKey = this.appendFilterConfigKey(base.UserIdentifier, base.PagerId);
            client.HSet(configKey, Redis_Query_SetFilterField, filterSql);
            client.SetDataSourceExpireTime(configKey);
        }

        /// <summary>
        /// Removes only the filter and sort fields; the query parameters field stays.
        /// </summary>
        void clearFilterAndOrders(CSRedisClient client)
        {
            var configKey = this.appendFilterConfigKey(base.UserIdentifier, base.PagerId);
            client.HDel(configKey, Redis_Query_SetFilterField, Redis_Query_SetOrdersFiled);
        }

        /// <summary>
        /// Null orders leave the saved sort as it is; otherwise the sort string is written and the
        /// key's expiry refreshed.
        /// </summary>
        void saveSort(CSRedisClient client, DataOrder[] orders)
        {
            if (client == null)
            {
                return;
            }
            if (orders != null)
            {
                string key = this.appendFilterConfigKey(this.UserIdentifier, this.PagerId);
                var dataSort = orders.GetDataViewSort();
                client.HSet(this.appendFilterConfigKey(this.UserIdentifier, this.PagerId), Redis_Query_SetOrdersFiled, dataSort);
                client.SetDataSourceExpireTime(key);
            }
        }

        private int RandomID()
        {
            Random random = new Random();
            return random.Next(10000, 9999999);
        }


        /// <summary>
        /// The base always receives the parameters; with Redis they also go to the typed overload
        /// and the config hash, which drops any saved filter and sort.
        /// </summary>
        public sealed override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            CSRedisClient client;
            if (!RedisClient(out client))
            {
                return;
            }
            this.SetQueryParams(base.QueryParams);
            this.saveQueryParams(client);
        }
        void saveQueryParams(CSRedisClient client)
        {
            string configKey = this.appendFilterConfigKey(this.UserIdentifier, this.PagerId);
            client.HSet(configKey, Redis_Query_SetQueryParamsFiled, base.QueryParams);
            client.SetDataSourceExpireTime(configKey);
            // Runs after HSet, so the new parameters stay while the old filter and sort are
            // removed.
            this.clearFilterAndOrders(client);
        }
        /// <summary>
        /// Converts raw query parameters into the typed argument; in this class it is called only
        /// on the Redis path of SetQueryParams.
        /// </summary>
        public abstract void SetQueryParams(T queryParams);

        protected virtual bool RedisDataSourceEnable()
        {
            return true;
        }

        /// <summary>
        /// Returns false when no IRedisCoreClient is registered, so a true result always carries
        /// a client.
        /// </summary>
        protected virtual bool RedisClient(out CSRedisClient client)
        {
            client = null;
            // Checks run in order: subclass switch, global Redis flag, then the registered client,
            // with client left null on each early return.
            if (!RedisDataSourceEnable())
            {
                return false;
            }
            if (!RedisExts.IsUseRedisCache)
            {
                return false;
            }

            client = App.GetService<IRedisCoreClient>()?.Client;
            return client != null;
        }

        /// <summary>
        /// 查询操作
        /// </summary>
        /// <returns></returns>
        protected override DataTable DoQuery()
        {
            // Runs the subclass's query description directly against the database.
            var connentity = RedisQueryDBInfo();
            return RedisToDBQuery(connentity);
        }

        /// <summary>
        /// 执行查询用的
        /// </summary>
        /// <param name="entity">查询信息</param>
        /// <returns></returns>
        protected DataTable RedisToDBQuery(DBQueryEntity entity)
        {
            // A null entity or a blank connection string or SQL yields an empty table instead of a
            // database call.
            if (entity == null || string.IsNullOrWhiteSpace(entity.ConnnectionString) || string.IsNullOrWhiteSpace(entity.Sql))
            {
                return new DataTable();
            }
            using (IDbContext Contexct = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(entity.ConnnectionString))
            {
                return Contexct.QueryDataTable(entity.Sql, entity.Parameters, Contexct.Transaction, entity.TimeOut, entity.SqlCommandType);
            }
        }

        /// <summary>
        /// Supplies the connection, SQL, parameters, timeout and command type used by DoQuery and
        /// WriteDataToRedis.
        /// </summary>
        protected abstract DBQueryEntity RedisQueryDBInfo();

        /// <summary>
        /// Streams the query result from a data reader into the given key; a missing entity, blank
        /// connection or null reader leaves Redis untouched.
        /// </summary>
        protected virtual void WriteDataToRedis(CSRedisClient redisClient, string key, string filter = "", string order = "")
        {
            var entity = RedisQueryDBInfo();
            if (entity == null || string.IsNullOrWhiteSpace(entity.ConnnectionString))
            {
                return;
            }
            using (IDbContext Contexct = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(entity.ConnnectionString))
            {
                using (var reader = Contexct.QueryReader(entity.Sql, entity.Parameters, Contexct.Transaction, entity.TimeOut, entity.SqlCommandType))
                {
                    if (reader == null)
                    {
                        return;
                    }
                    // The score column name and primary key come from the virtual ScoreName and
                    // PrimaryKey.
                    redisClient.WriteRedisDataAll(reader, key, base.GetQueryParams(), this.ScoreName(), this.PrimaryKey(), filter, order, true);
                }
            }
        }

        /// <summary>
        /// Clears the base cache first, then deletes the config, metadata and filtered keys in one
        /// call when Redis is available.
        /// </summary>
        public override void InvalidateCache()
        {
            base.InvalidateCache();
            invalidateRedis();
        }

        private void invalidateRedis()
        {
            CSRedisClient client;
            if (!RedisClient(out client))
            {
                return;
            }
            string configKey = this.appendFilterConfigKey(base.UserIdentifier, base.PagerId);
            string metadataKey = this.appendMetadataKey(base.UserIdentifier, base.PagerId);
            string filterKey = this.appendFilterDataKey(base.UserIdentifier, base.PagerId);
            client.Del(configKey, metadataKey, filterKey);
        }
        /// <summary>
        /// A negative primary key returns an empty range at once; a null result from
        /// GetRangeExecute also becomes an empty range.
        /// </summary>
        public DataSourceRange GetRange(int currRowScore, int PrimaryKeyID = -1)
        {
            DataSourceRange range = new DataSourceRange();
            if (PrimaryKeyID < 0)
            {
                return range;
            }
            CSRedisClient cSRedisClient;
            bool useRedis = RedisClient(out cSRedisClient);
            return GetRangeExecute(useRedis, currRowScore, PrimaryKeyID) ?? new DataSourceRange();
        }

        /// <summary>
        /// With Redis, neighbours are found by score and primaryKeyID is not consulted; without it,
        /// the cached table is searched for the primary key.
        /// </summary>
        protected virtual DataSourceRange GetRangeExecute(bool useRedis, int currRowScore, int primaryKeyID = -1)
        {
            CSRedisClient cSRedisClient;
            useRedis = RedisClient(out cSRedisClient);
            if (useRedis)
            {
                return GetRedisRange(cSRedisClient, currRowScore) ?? new DataSourceRange();
            }
            if (primaryKeyID < 0)
            {
                return null;
            }
            DataTable dataTable = QueryCache();
            if (dataTable == null)
            {
                return null;
            }
            // For ids 7, 9, 12 and primaryKeyID 9 the index is 1, giving previous 7 and next 12;
            // an id not found gives -1, so previous and next stay empty while first and last are
            // filled.
            DataRow keyRow = dataTable.Select(PrimaryKey() + "='" + primaryKeyID + "'").FirstOrDefault();
            int rowIndex = dataTable.Rows.IndexOf(keyRow);
            return new DataSourceRange
            {
                PreviousRow = GetPreID(dataTable.Rows, rowIndex),
                NextRow = GetNextID(dataTable.Rows, rowIndex),
                FirstRow = GetFirstID(dataTable.Rows),
                LastRow = GetLastID(dataTable.Rows)
            };
        }

        /// <summary>
        /// With 3 rows, index 2 fails 3 &lt;= 2, so the last row has no next row.
        /// </summary>
        private IHashObject GetNextID(DataRowCollection rows, int now)
        {
            if (now < 0)
            {
                return new HashObject();
            }
            if (now + 1 <= rows.Count - 1)
            {
                return DbHelper.DataRowToObject(rows[now + 1]);
            }
            return new HashObject();
        }

        /// <summary>
        /// Index 0 fails -1 &gt;= 0, so the first row has no previous row.
        /// </summary>
        private IHashObject GetPreID(DataRowCollection rows, int now)
        {
            if (now < 0)
            {
                return new HashObject();
            }
            if (now - 1 >= 0 && now - 1 <= rows.Count - 1)
            {
                return DbHelper.DataRowToObject(rows[now - 1]);
            }
            return new HashObject();
        }

        private IHashObject GetFirstID(DataRowCollection rows)
        {
            if (rows.Count <= 0)
            {
                return new HashObject();
            }
            return DbHelper.DataRowToObject(rows[0]);
        }

        private IHashObject GetLastID(DataRowCollection rows)
        {
            if (rows.Count <= 0)
            {
                return new HashObject();
            }
            int index = rows.Count - 1;
            return DbHelper.DataRowToObject(rows[index]);
        }

        /// <summary>
        /// Reads from the filtered copy when its config matches the current parameters, filter and
        /// sort, otherwise from the metadata set.
        /// </summary>
        private DataSourceRange GetRedisRange(CSRedisClient client, int score = -1)
        {
            DataSourceRange range = new DataSourceRange();
            // Scores below 5 lie outside the row range read below and yield an empty range.
            if (score < 5)
            {
                return range;
            }
            var metadataKey = this.appendMetadataKey(base.UserIdentifier, base.PagerId);
            string sort = getSort(client);
            string filter = getFilter(client);
            string filterKey = this.appendFilterDataKey(base.UserIdentifier, base.PagerId);
            bool match = client.IsMatchQueryConfig(filterKey, base.GetQueryParams(), filter, sort);

            string redisKey = metadataKey;
            if (match)
            {
                redisKey = filterKey;
            }

            var primaryKey = this.PrimaryKey();



            // Column names come from the metadata set's member at score 4 even when rows come from
            // the filtered copy; without it the range stays empty.
            var zscoreColomunNames = client.ZRangeByScore<IList<DataTableColumn>>(metadataKey, 4, 4).FirstOrDefault();

            if (zscoreColomunNames == null)
            {
                return range;
            }
            string[] zscoreColomunName = zscoreColomunNames.Select(selecotr => selecotr.Name).ToArray();

            var count = client.ZCount(redisKey, 5, decimal.MaxValue);
            // One row or none leaves nothing to navigate.
            if (count <= 1)
            {
                return range;
            }
            // Reverse range from the current score down to 5, skipping one member: rows at 5, 6, 7
            // with score 6 yield 5. Assumes a member sits at exactly this score.
            var pre = client.ZRevRangeByScore<object[]>(redisKey, score, 5, 1, 1).FirstOrDefault();
            if (pre != null && (pre.Length == zscoreColomunName.Length))
            {
                range.PreviousRow = new HashObject(zscoreColomunName, pre);
            }

            // Each result is used only when its length equals the column count; otherwise that
            // field stays an empty HashObject.
            var first = client.ZRangeByScore<object[]>(redisKey, 5, decimal.MaxValue, 1, 0).FirstOrDefault();
            if (first != null && (first.Length == zscoreColomunName.Length))
            {
                range.FirstRow = new HashObject(zscoreColomunName, first);
            }

            // Forward range from the current score, skipping the current member: score 6 in 5, 6,
            // 7 yields 7.
            var next = client.ZRangeByScore<object[]>(redisKey, score, decimal.MaxValue, 1, 1).FirstOrDefault();
            if (next != null && (next.Length == zscoreColomunName.Length))
            {
                range.NextRow = new HashObject(zscoreColomunName, next);
            }

            var last = client.ZRevRangeByScore<object[]>(redisKey, decimal.MaxValue, 5, 1, 0).FirstOrDefault();
            if (last != null && (last.Length == zscoreColomunName.Length))
            {
                range.LastRow = new HashObject(zscoreColomunName, last);
            }

            return range;
        }

        public virtual string ScoreName()
        {
            return "__redis_score";
        }

        /// <summary>
        /// Key column for WriteDataToRedis and the non-Redis range lookup; override to supply one.
        /// </summary>
        public virtual string PrimaryKey()
        {
            return "";
        }

    }
}
