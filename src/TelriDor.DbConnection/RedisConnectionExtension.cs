/*
 * Caches a query result as a single Redis sorted set in which scores act as row positions. Score 1
 * holds the sort label, 2 the filter, 3 the query parameters, 4 the serialized column list, and 5
 * onward the data rows, one member each. WriteRedisDataAll writes the labels, then the header,
 * then streams reader rows through pipelines and sets the expiry. The readers take the header at
 * score 4 to shape their output and then read a window of data scores. IsMatchQueryConfig compares
 * the label members to decide whether a cached set still fits a query, and GetRedisRowCount
 * subtracts the four label rows.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using CSRedis;
using System.Web;
using Galbenia.Web.Extensions;
using Galbenia.Web.Models;
using Galbenia.Web.Script;
using Galbenia.Configuration;

namespace TelriDor.DbConnection
{
    public static class RedisConnectionExtension
    {
        /// <summary>
        /// Score of the first data row; row n of the result (counting from 0) gets score 5 + n.
        /// </summary>
        public const int DataBeginRowIndex = 5;
        #region 插入的键值定位
        public const int HeaderRowIndex = 4;
        public const int FilterRowIndex = 2;
        public const int OrdersRowIndex = 1;
        public const int QueryParamsRowIndex = 3;
        #endregion

        private const string FilterStartsWith = "__filter__:";
        private const string OrdersStartsWith = "__orders__:";
        private const string QueryParamsStartsWith = "__queryparams__:";

        /// <summary>
        /// Rows per pipeline, read once from app settings with 50000 as the default; the public
        /// property can change it at run time.
        /// </summary>
        private static int defaultWriteRowCount = AppSettings.GetInt("Cache.Redis.DefaultWriteRowCount", 50000);

        /// <summary>
        /// Default name of the extra column that holds each row's own score.
        /// </summary>
        public const string RedisRowNo_Key = "__redis_score";

        public static int DefaultWriteRowCount { get => defaultWriteRowCount; set => defaultWriteRowCount = value; }
        #region 写入
        /// <summary>
        /// 写入设置的过滤条件
        /// </summary>
        /// <param name="redisClient"></param>
        /// <param name="key"></param>
        /// <param name="filter"></param>
        public static void WriteFilter(this CSRedisClient redisClient, string key, string filter)
        {
            // The pipeline first removes whatever member sits at score 2, then adds the new label,
            // so that score keeps a single member; for example, filter "a=1" is stored as
            // "__filter__:a=1".
            var pipe = redisClient.StartPipe();
            var writefilter = (score: (decimal)FilterRowIndex, member: (object)string.Format("{0}{1}", FilterStartsWith, filter));
            pipe.ZRemRangeByScore(key, (decimal)FilterRowIndex, (decimal)FilterRowIndex);
            pipe.ZAdd(key, writefilter);
            pipe.EndPipe();
        }
        /// <summary>
        /// 写入设置的排序条件
        /// </summary>
        /// <param name="redisClient"></param>
        /// <param name="key"></param>
        /// <param name="orders"></param>
        public static void WriteOrders(this CSRedisClient redisClient, string key, string orders)
        {
            // Same pattern at score 1, with the "__orders__:" prefix.
            var pipe = redisClient.StartPipe();
            var writeorders = (score: (decimal)OrdersRowIndex, member: (object)string.Format("{0}{1}", OrdersStartsWith, orders));
            pipe.ZRemRangeByScore(key, (decimal)OrdersRowIndex, (decimal)OrdersRowIndex);
            pipe.ZAdd(key, writeorders);
            pipe.EndPipe();
        }
        /// <summary>
        /// 写入设置的条件，用于存储redis是否符合条件
        /// </summary>
        /// <param name="redisClient"></param>
        /// <param name="key"></param>
        /// <param name="queryParams"></param>
        public static void WriteQueryParams(this CSRedisClient redisClient, string key, object queryParams)
        {
            // Same pattern at score 3. The caller passes the JSON text of the parameters, which
            // IsMatchQueryConfig later rebuilds to compare.
            var pipe = redisClient.StartPipe();
            var writequeryParams = (score: (decimal)QueryParamsRowIndex, member: (object)string.Format("{0}{1}", QueryParamsStartsWith, queryParams));
            pipe.ZRemRangeByScore(key, (decimal)QueryParamsRowIndex, (decimal)QueryParamsRowIndex);
            pipe.ZAdd(key, writequeryParams);
            pipe.EndPipe();
        }
        #endregion
        /// <summary>
        /// A blank name falls back to RedisRowNo_Key. Writers and RemoveScore must use the same
        /// name for the score column to match.
        /// </summary>
        private static string getRowNoName(string rowNoName = "")
        {
            if (!String.IsNullOrWhiteSpace(rowNoName))
            {
                return rowNoName;
            }
            return RedisRowNo_Key;
        }

        /// <summary>
        /// 根据主键获取主键所在列的索引
        /// </summary>
        /// <param name="redisClient"></param>
        /// <param name="dataReader"></param>
        /// <param name="key"></param>
        /// <param name="primaryKey"></param>
        private static (int, int) WriteRedisHeader(this CSRedisClient redisClient, IDataReader dataReader, string key, string primaryKey = "", string rowNoName = "")
        {
            //记录写入字段个数、主键这一列索引直接语句Redis的每一行缓存结构，方便快速操作Redis的每一行缓存
            var tuple = (0, -1);

            // Returns (field count, index of the primary-key column or -1 when none matches).
            // Column names are lowercased before they are compared and stored.
            var pipe = redisClient.StartPipe();

            var fieldCount = dataReader.FieldCount;

            IList<DataTableColumn> listColumns = new List<DataTableColumn>();

            for (var i = 0; i < fieldCount; i++)
            {
                string name = dataReader.GetName(i).ToLower();
                Int32 isPrimaryKey = 0;
                if (!String.IsNullOrWhiteSpace(primaryKey) && primaryKey.ToLowerEquals(name))
                {
                    tuple.Item2 = i;
                    isPrimaryKey = 1;
                }
                var type = dataReader.GetFieldType(i);
                var column = new DataTableColumn
                {
                    Name = name,
                    Types = type,
                    MaxLength = -1,
                    Index = i,
                    IsPrimaryKey = isPrimaryKey
                };
                listColumns.Add(column);
            }
            //添加序号行写入表头列那一行中
            listColumns.Add(new DataTableColumn()
            {
                Name = getRowNoName(rowNoName),
                Types = typeof(Int32),
                MaxLength = -1,
                Index = fieldCount
            });
            //为了序列化方便，index也写入了，其中写入的反序列化类 DataTableColumn列属性类
            var writeMember = (score: (decimal)HeaderRowIndex, member: (object)listColumns);

            // The whole column list is stored as the single member at score 4.
            pipe.ZAdd(key, writeMember);

            pipe.EndPipe();

            tuple.Item1 = fieldCount;

            return tuple;
        }

        /// <summary>
        /// 写入的数据是根据用户发请求的排序好写入的
        /// 前4行为缓存的标签信息
        /// 第1行：排序条件
        /// 第2行：过滤条件
        /// 第3行：查询条件
        /// 第4行：头部信息，也就是字段名
        /// 第5行：起始行，具体写入的业务数据，注意第1～4行固定，不能改变顺序
        /// 写入数据
        /// </summary>
        public static void WriteRedisDataAll(this CSRedisClient redisClient, IDataReader dataReader, string key, object queryParams = null, string rowNoName = "", string primaryKey = "", string filter = "", string order = "", Boolean isDel = true)
        {
            // A null reader leaves any existing cache under the key untouched, even when isDel is
            // true.
            if (dataReader == null)
                return;

            if (isDel)
            {
                // Deleting first clears old rows and labels; with isDel false, new members are
                // added to what is already there.
                redisClient.Del(key);
            }
            //写入设置的条件
            WriteQueryParams(redisClient, key, queryParams.ToJsonString());
            WriteOrders(redisClient, key, order);
            WriteFilter(redisClient, key, filter);

            //这里使用变量是因为外面可能会设置不同的单组写入数据量，但是现在写入还是走的管道，写完再结束事务
            var countNum = DefaultWriteRowCount;


            // The header is written only after the labels and before any data row; readers find it
            // by its fixed score.
            var position = WriteRedisHeader(redisClient, dataReader, key, primaryKey, rowNoName);

            var i = DataBeginRowIndex;

            var pipe = redisClient.StartPipe();

            while (dataReader.Read())
            {

                //其中+1是加入行索引下标，查询条件使用
                var arrs = new Object[position.Item1 + 1];

                //其实就是装箱操作
                dataReader.GetValues(arrs);

                // Storing the score in the row's last slot gives the score column its value, and
                // it also keeps each member distinct, since a sorted set holds identical members
                // only once.
                arrs[position.Item1] = i;
                //记录成员类型
                var writemember = (score: (decimal)i, member: (object)arrs);

                pipe.ZAdd(key, writemember);

                //开启一组新的事务
                if (countNum <= 0)
                {
                    // countNum is checked before it is decremented, so with the default of 50000
                    // the first pipeline is sent after row 50001, and the following ones after
                    // every further 50001 rows.
                    pipe.EndPipe();
                    pipe = redisClient.StartPipe();
                    countNum = DefaultWriteRowCount;
                }
                i++;
                countNum--;
            }

            // Sends whatever the last batch holds; the expiry is set only after all rows have been
            // written.
            pipe.EndPipe();

            //设置数据源的过期时间
            SetDataSourceExpireTime(redisClient, key);
        }



        /// <summary>
        /// Reads the hours setting on each call, with 2 as the default, applies it to the whole
        /// set, and returns the span that was used.
        /// </summary>
        public static TimeSpan SetDataSourceExpireTime(this CSRedisClient redisClient, string key)
        {
            //设置数据源的过期时间

            var expireTime = TimeSpan.FromHours(AppSettings.GetInt("Cache.Redis.DataSource.ExpireTime", 2));

            redisClient.Expire(key, expireTime);

            return expireTime;
        }

        /// <summary>
        /// 从redis中读取 key中的数据，转换为DataTable
        /// </summary>
        /// <returns></returns>
        public static DataTable ReadAllRedisToDataTable(this CSRedisClient redisClient, string key)
        {
            return redisClient.ReadRedisToDataTable(key, 0, -1);
        }

        /// <summary>
        /// Drops the score column that every read adds through the header, so the table keeps only
        /// the reader's columns. Nothing happens if that column is absent.
        /// </summary>
        public static void RemoveScore(this DataTable dt, string rowNoName = "")
        {
            var _rowNoName = getRowNoName(rowNoName);
            if (dt.Columns.Contains(_rowNoName))
            {
                dt.Columns.Remove(_rowNoName);
            }
        }

        /// <summary>
        /// 指定开始读取的位置和读完的位置，从redis中读取区间范围的数据
        /// 这里的start和count是业务上的数据，所以需要加5，从数据的开始索引从0开始计算
        /// </summary>
        /// <param name="key"></param>
        /// <param name="start"></param>
        /// <param name="count"></param>
        public static DataTable ReadRedisToDataTable(this CSRedisClient redisClient, string key, int start, int count)
        {
            // The header is the first member at score 4; a key without a header gives an empty
            // table with no columns.
            var headers = redisClient.ZRangeByScore<IList<DataTableColumn>>(key, (decimal)HeaderRowIndex, (decimal)HeaderRowIndex).FirstOrDefault();

            //表头这里注意，因为只有一行，所以要取第0行，当然下面的读取的数据行就没有做特殊的加减了
            //但是要区分HeaderRowIndex这一行和数据开始那一行。
            DataTable dt = new DataTable();

            if (headers == null)
            {
                return dt;
            }

            DataColumn dataColumn;

            foreach (var header in headers)
            {
                dataColumn = new DataColumn(header.Name, header.Types);

                // Headers written by WriteRedisHeader carry MaxLength -1, so their columns keep no
                // length limit.
                if (header.MaxLength >= 0)
                {
                    dataColumn.MaxLength = header.MaxLength;
                }

                dt.Columns.Add(dataColumn);

                if (header.IsPrimaryKey == 1)
                {
                    // With a primary key set, LoadDataRow updates an existing row that has the
                    // same key instead of adding a second one.
                    dt.PrimaryKey = new DataColumn[] { dataColumn };
                }
            }

            dt.BeginLoadData();

            //redis缓存中的开始数据 + 读的开始位置
            var startIndex = DataBeginRowIndex + start;
            //读取的结束位置
            var endIndex = count == -1 ? int.MaxValue : startIndex + count - 1;

            // Rows come back in score order, which is the order in which the reader produced them.
            var datas = redisClient.ZRangeByScore<object[]>(key, startIndex, endIndex, count, 0);

            var len = datas.Count();

            for (int i = 0; i < len; i++)
            {
                var arr = datas[i];
                dt.LoadDataRow(arr, true);
            }

            dt.EndLoadData();

            return dt;
        }


        /// <summary>
        /// 指定开始读取的位置和读完的位置，从redis中读取区间范围的数据
        /// 这里的start和count是业务上的数据，所以需要加5，从数据的开始索引从0开始计算
        /// </summary>
        /// <param name="key"></param>
        /// <param name="start"></param>
        /// <param name="count"></param>
        public static _ScriptDbItemList ReadRedisToObject(this CSRedisClient redisClient, string key, int start, int count)
        {
            //表头这里注意，因为只有一行，所以要取第0行，当然下面的读取的数据行就没有做特殊的加减了
            //但是要区分HeaderRowIndex这一行和数据开始那一行。

            var _scriptDbItemList = new _ScriptDbItemList();

            var headers = redisClient.ZRangeByScore<IList<DataTableColumn>>(key, (decimal)HeaderRowIndex, (decimal)HeaderRowIndex).FirstOrDefault();

            if (headers == null)
            {
                // A missing header gives an empty, initialized list without reading any data rows.
                return _scriptDbItemList.Init();
            }

            IList<string> _fields = new List<string>();

            IList<int> _fieldSizes = new List<int>();

            IList<int> _fieldTypes = new List<int>();


            foreach (var header in headers)
            {
                _fields.Add(header.Name);

                // Field sizes and types are taken from each header entry through DbHelper, so they
                // line up one to one with the field names, including the score column.
                _fieldSizes.Add(DbHelper.GetFieldSize(header.MaxLength));

                DataType fieldType = DbHelper.GetFieldType(header.Types);

                _fieldTypes.Add((int)fieldType);
            }

            _scriptDbItemList.fields = _fields.ToArray();
            _scriptDbItemList.fieldSizes = _fieldSizes.ToArray();
            _scriptDbItemList.fieldTypes = _fieldTypes.ToArray();

            //redis缓存中的开始数据 + 读的开始位置
            var startIndex = DataBeginRowIndex + start;
            //读取的结束位置
            var endIndex = count == -1 ? int.MaxValue : startIndex + count - 1;

            var _object = new List<object[]>();

            // Uses the same score window as ReadRedisToDataTable. Rows stay raw arrays, with the
            // score as their last value.
            var datas = redisClient.ZRangeByScore<object[]>(key, startIndex, endIndex, count, 0);

            var len = datas.Count();

            for (int i = 0; i < len; i++)
            {
                _object.Add(datas[i]);
            }

            _scriptDbItemList.rows = _object.ToArray();

            return _scriptDbItemList;
        }

        #region Scrips业务相关的方法

        /// <summary>
        /// 错位处理后，redis的行数
        /// </summary>
        /// <param name="redisClient"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static long GetRedisRowCount(this CSRedisClient redisClient, string key)
        {
            // A missing key counts as zero rows.
            if (!redisClient.Exists(key))
            {
                return 0;
            }

            var redis_count = redisClient.ZCard(key);

            if (redis_count <= 0)
            {
                return 0;
            }

            //前4行是标签信息，所以减4，剩下的就是数据行数
            return redis_count - (DataBeginRowIndex - 1);
        }

        /// <summary>
        /// 匹配查询条件是否和数据一致
        /// 由于查询过程中，不会修改列属性，所以不比较列属性
        /// </summary>
        /// <param name="redisClient"></param>
        /// <param name="key"></param>
        /// <param name="queryParams"></param>
        /// <param name="filter"></param>
        /// <param name="sort"></param>
        /// <returns></returns>
        public static bool IsMatchQueryConfig(this CSRedisClient redisClient, string key, object queryParams = null, string filter = "", string sort = "")
        {
            if (!redisClient.Exists(key))
            {
                return false;
            }

            // Rebuilds each label exactly as it was written: the prefix plus the JSON text, filter
            // or sort. ZScore is null when that exact member is absent.
            var _queryParams = redisClient.ZScore(key, String.Format("{0}{1}", QueryParamsStartsWith, queryParams.ToJsonString()));

            var _filter = redisClient.ZScore(key, String.Format("{0}{1}", FilterStartsWith, filter));

            var _sort = redisClient.ZScore(key, String.Format("{0}{1}", OrdersStartsWith, sort));


            // All three labels must exist at their own scores. For example, a cache written with
            // filter "x" but checked with an empty filter finds no "__filter__:" member and
            // returns false.
            return QueryParamsRowIndex == (_queryParams ?? -1) && FilterRowIndex == (_filter ?? -1) && OrdersRowIndex == (_sort ?? -1);
        }
        #endregion
    }
}
