/*
 * Extension methods on IDbContext for queries, inserts and procedure calls; most forward
 * one-to-one to IORMContextExtensions, while the reader-based helpers do their own row handling.
 * Select, SelectAction and Select_Redis share one pattern: CheckSchemaTable rejects a missing
 * reader or schema, GetColumnName assigns each column a unique key once, then every Read copies
 * values with GetValues into a reused array and onto a new HashObject, and the reader is closed in
 * a finally. QueryJsonString instead builds a string.Format template from the column types and
 * fills it per row through ToJsonValue. The later QueryDataTable overloads and ExecuteProcedure
 * route into the main QueryDataTable.
 */
using CSRedis;
using TelriDor.Web.FrameWorks.Caching.Redis;
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Galbenia.Web.Caches;
using Galbenia.Web.Script;
using JalviTec.ORM;
using JalviTec.ORM.DapperExtensions;

namespace TelriDor.DbConnection
{
    public static class CustomDapperExtensions
    {
        private static string _dbName { get; set; }

        public static IEnumerable<T> GetList<T>(this IORMContext dbContext, object predicate = null, IDbTransaction transaction = null, int? commandTimeout = default, bool buffered = false) where T : class
            => IORMContextExtensions.GetList<T>(dbContext, predicate, transaction, commandTimeout);
        public static List<T> AsList<T>(IEnumerable<T> source) => IORMContextExtensions.AsList<T>(source);

        public static int Count<T>(this IORMContext dbContext, object predicate = null, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
            => IORMContextExtensions.Count<T>(dbContext, predicate, transaction, commandTimeout);

        #region 实体删除 DML

        /// <summary>
        /// Deletes rows using the T as the schema and where specified in the predicate.
        /// </summary>
        /// <typeparam name="T">This type must be a class</typeparam>
        /// <param name="conn">The connection.</param>
        /// <param name="predicate"></param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="commandTimeout">The command timeout.</param>
        /// <returns></returns>
        public static bool Delete<T>(this IDbContext conn, object predicate, IDbTransaction transaction = null, int? commandTimeout = default(int?)) where T : class, new()
            => IORMContextExtensions.Delete<T>(conn, predicate, transaction, commandTimeout);
        /// <summary>
        /// Deletes rows using the T as the schema and where specified in the predicate.
        /// </summary>
        /// <typeparam name="T">This type must be a class</typeparam>
        /// <param name="conn">The connection.</param>
        /// <param name="entity"></param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="commandTimeout">The command timeout.</param>
        /// <returns></returns>
        public static bool Delete<T>(this IDbContext conn, T entity, IDbTransaction transaction = null, int? commandTimeout = default(int?)) where T : class, new()
            => IORMContextExtensions.Delete<T>(conn, entity, transaction, commandTimeout);
        #endregion

        #region 实体更新 DML

        public static bool Update<T>(this IDbContext conn, T entity, IDbTransaction transaction = null, IPredicate pre = null, int? commandTimeout = default(int?)) where T : class, new()
            => IORMContextExtensions.Update<T>(conn, entity, transaction, pre, commandTimeout);

        #endregion




        /// <summary>
        /// A List&lt;T&gt; argument binds to this overload, not the IEnumerable one, because
        /// List&lt;T&gt; is the more specific parameter type; the whole list goes through
        /// InsertableRange and the int from ExecuteReturnIdentity is returned.
        /// </summary>
        public static int Insert<T>(this IDbContext cnn, List<T> entity, IDbTransaction transaction = null) where T : class, new()
            => cnn.InsertableRange<T>(entity, transaction).ExecuteReturnIdentity();

        /// <summary>
        /// Single-entity insert; returns the int that ExecuteReturnIdentity produces for the new
        /// row.
        /// </summary>
        public static int Insert<T>(this IDbContext cnn, T entity, IDbTransaction transaction = null) where T : class, new()
            => cnn.Insertable(entity, transaction).ExecuteReturnIdentity();

        /// <summary>
        /// Arrays and other sequences land here; ToList enumerates the source once, the batch runs
        /// with Execute and nothing is returned, so the caller gets no identity value.
        /// </summary>
        public static void Insert<T>(this IDbContext cnn, IEnumerable<T> entitys, IDbTransaction transaction = null) where T : class, new()
            => cnn.InsertableRange(entitys.ToList(), transaction).Execute();

        public static System.Data.DataRow ExecuteFirstRowSQL(this IDbContext cnn, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = default(int?), CommandType? commandType = default(CommandType?))
                  => IORMContextExtensions.ExecuteFirstRowSQL(cnn, sql, param, transaction, commandTimeout, commandType);

        public static int Execute(this IDbContext cnn, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = default(int?), CommandType? commandType = default(CommandType?))
             => IORMContextExtensions.Execute(cnn, sql, param, transaction, commandTimeout, commandType);

        public static IEnumerable<dynamic> Query(this IDbContext cnn, string sql, object param = null, IDbTransaction transaction = null, bool buffered = true, int? commandTimeout = default(int?), CommandType? commandType = default(CommandType?))
                    => IORMContextExtensions.Query(cnn, sql, param, transaction, commandTimeout, commandType);
        public static IEnumerable<T> Query<T>(this IDbContext cnn, string sql, object param = null, IDbTransaction transaction = null, bool buffered = true, int? commandTimeout = default(int?), CommandType? commandType = default(CommandType?))
                  => IORMContextExtensions.Query<T>(cnn, sql, param, transaction, commandTimeout, commandType);

        public static IEnumerable<TReturn> Query<TFirst, TSecond, TReturn>(this IDbContext cnn, string sql, Func<TFirst, TSecond, TReturn> map, object param = null, IDbTransaction transaction = null, bool buffered = true, string splitOn = "Id", int? commandTimeout = default(int?), CommandType? commandType = default(CommandType?))
            => IORMContextExtensions.Query<TFirst, TSecond, TReturn>(cnn, sql, map, param, transaction, splitOn, commandTimeout, commandType);

        public static T QuerySingle<T>(this IDbContext cnn, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = default(int?), CommandType? commandType = default(CommandType?))
          => IORMContextExtensions.QuerySingle<T>(cnn, sql, param, transaction, commandTimeout, commandType);

        public static dynamic QueryFirstOrDefault(this IDbContext cnn, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = default(int?), CommandType? commandType = default(CommandType?))
          => IORMContextExtensions.QueryFirstOrDefault(cnn, sql, param, transaction, commandTimeout, commandType);

        public static T QueryFirstOrDefault<T>(this IDbContext cnn, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = default(int?), CommandType? commandType = default(CommandType?))
          => IORMContextExtensions.QueryFirstOrDefault<T>(cnn, sql, param, transaction, commandTimeout, commandType);
        public static T ExecuteScalar<T>(this IDbContext cnn, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = default(int?), CommandType? commandType = default(CommandType?))
                   => IORMContextExtensions.ExecuteScalar<T>(cnn, sql, param, transaction, commandTimeout, commandType);

        #region OldDapper

        /// <summary>
        /// defaultValue is forwarded along with the query; the overload below passes default(T) in
        /// its place.
        /// </summary>
        public static T ExecuteSingle<T>(this IDbContext cnn, T defaultValue, string sql, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType commandType = CommandType.Text) => IORMContextExtensions.ExecuteSingle<T>(cnn, defaultValue, sql, param, dbTransaction, timeout, commandType);

        /// <summary>
        /// The first column of the first row, or default(T) when there is none.
        /// </summary>
        public static T ExecuteSingle<T>(this IDbContext cnn, string sql, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType commandType = CommandType.Text) => IORMContextExtensions.ExecuteSingle<T>(cnn, default(T), sql, param, dbTransaction, timeout, commandType);

        /// <summary>  
        /// 执行查询，并把查询到的第一行数据返回。  
        /// </summary>  
        /// <param name="sql"></param>  
        /// <param name="fieldNameToLower">是否将字段名都转换为小写。</param>  
        /// <returns></returns>  
        public static IHashObjectList Select(this IDbContext cnn, string sql, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType commandType = CommandType.Text, bool fieldNameToLower = true)
            => ReaderToObjectList(cnn.QueryDataReader(sql, param, dbTransaction, timeout, commandType), fieldNameToLower);

        /// <summary>
        /// Returns the reader from QueryDataReader without reading or closing it, so the caller
        /// owns it and must close it, unlike Select, which closes its reader itself.
        /// </summary>
        public static IDataReader SelectMulti(this IDbContext cnn, string sql, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType mandType = CommandType.Text, bool fieldNameToLower = true)
         => IORMContextExtensions.QueryDataReader(cnn, sql, param, dbTransaction, timeout, mandType);


        /// <summary>
        /// 查询集存到Redis
        /// 可以先在 值字段拼成一个字典格式， 哈希表缓存，值字段是哈希表格式
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="cache"></param>
        /// <param name="param"></param>
        /// <param name="dbTransaction"></param>
        /// <param name="timeout"></param>
        /// <param name="mandType"></param>
        /// <param name="fieldNameToLower"></param>
        public static void Select_Redis(this IDbContext cnn, string sql, string keyname, RedisCoreCache cache, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType mandType = CommandType.Text, bool fieldNameToLower = true)
        {
            IDataReader reader = null;
            try
            {
             reader = IORMContextExtensions.QueryDataReader(cnn, sql, param, dbTransaction, timeout, mandType);
                // With true, a null reader or a missing schema throws InvalidOperationException,
                // and CheckSchemaTable closes the reader before throwing.
                DataTable schemaTable = CheckSchemaTable(reader, true);
                if (schemaTable == null)
                {
                    return;
                }
                System.Data.DataRowCollection rows = schemaTable.Rows;
                // GetSchemaTable returns one row per result column, so its row count is the column
                // count.
                int columnCount = rows.Count;
                Dictionary<string, int> columnCountMap = new Dictionary<string, int>(columnCount);
                List<string> columnNames = new List<string>(columnCount);
                for (int i = 0; i < columnCount; i++)
                {
                    // Names are resolved once, before any row is read; the same columnCountMap is
                    // used for every column so that repeated names get numbered suffixes.
                    string columnName = GetColumnName(rows[i], fieldNameToLower, columnCountMap);
                    columnNames.Add(columnName);
                }
                var resultList = new HashObjectList(); //list<list>
                // One value array is reused for every row; each row's values are copied into a
                // fresh HashObject, so the stored objects do not share it.
                var results = new object[columnCount];
                System.Diagnostics.Stopwatch   sw1= new Stopwatch();
                sw1.Start();             
                try
                {   
                int AccRow = 0;
                    int curMap = 1;
                    // Rows per pipeline batch before the pipe is flushed and a new one started.
                    int curMapCellRow = 200000;//一个分片20万
                    string key;
                    // CSRedis pipe: Set calls are queued on it and sent when EndPipe is called.
                    CSRedisClientPipe<string> pipe = cache.Client.StartPipe();
                    while (reader.Read())
                    {
                        AccRow++;
                        reader.GetValues(results);
                        var result = new HashObject();
                        for (int i = 0; i < columnCount; i++)
                        {
                            string columnKey = columnNames[i];
                            result[columnKey] = results[i];
                        }

                        // The Redis key is the keyname column's value as a string, with "-1" given
                        // to GetValue as the fallback; rows with the same key value overwrite each
                        // other's entry, because Redis SET replaces the existing value.
                        key = result.GetValue<string>(keyname, "-1");                     

                        // Worked example with 200000 per batch: rows 1 to 199999 go into the first
                        // pipe; row 200000 fails the test (200000 < 200000 is false), so the first
                        // pipe is flushed, a new one is started, the row is queued there and
                        // curMap becomes 2; the next flush happens at row 400000.
                        if (AccRow < curMap * curMapCellRow)
                        {
                            // Stored under the cache's localized form of the key; the cache
                            // serializes the value using the row's runtime type.
                            pipe.Set(cache.GetLocalizedKey(key), cache.Serialize(result, result.GetType()));
                        }
                        else
                        {
                            pipe.EndPipe();
                            pipe = cache.Client.StartPipe();

                            pipe.Set(cache.GetLocalizedKey(key), cache.Serialize(result, result.GetType()));

                            curMap++;
                        }
                    }
                    // Flushes the last, usually partial, batch, e.g. rows 400000 to 450000 of a
                    // 450000-row result.
                    pipe.EndPipe();
                }
                finally
                {
                    // Closed here even when serialization or a Redis call throws; CheckSchemaTable
                    // has already closed the reader on its own failure path.
                    reader.Close();
                }

                sw1.Stop();
            }
            catch (Exception)
            {
                throw;
            }
            
        }

     /// <summary>
     /// Streams the query like Select_Redis, but hands each row, with the given cache and keyname,
     /// to dealAction instead of writing it itself, so the callback decides what gets cached and
     /// under which key.
     /// </summary>
     public static void SelectAction(this IDbContext cnn, string sql, Action<ICache, IHashObject, string> dealAction, string keyname,ICache cache, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType mandType = CommandType.Text, bool fieldNameToLower = true)
        {
            IDataReader reader =null;
            try
            {
                reader = IORMContextExtensions.QueryDataReader(cnn, sql, param, dbTransaction, timeout, mandType);
                DataTable schemaTable = CheckSchemaTable(reader, true);
                if (schemaTable == null)
                {
                    return;
                }
                System.Data.DataRowCollection rows = schemaTable.Rows;
                int columnCount = rows.Count;
                Dictionary<string, int> columnCountMap = new Dictionary<string, int>(columnCount);
                List<string> columnNames = new List<string>(columnCount);
                for (int i = 0; i < columnCount; i++)
                {
                    string columnName = GetColumnName(rows[i], fieldNameToLower, columnCountMap);
                    columnNames.Add(columnName);
                }
                var resultList = new HashObjectList(); //list<list>
                var results = new object[columnCount];
                
                try
                {
                    while (reader.Read())
                    {

                        reader.GetValues(results);
                        // A new HashObject per row, so the callback may keep a reference to it
                        // after the next Read.
                        var result = new HashObject();
                        for (int i = 0; i < columnCount; i++)
                        {
                            string columnKey = columnNames[i];
                            result[columnKey] = results[i];
                        }
                        // With a null dealAction every row is still read and then dropped.
                        if (dealAction != null)
                        {
                            dealAction.Invoke(cache, result,keyname);
                        }

                    }
                }
                finally
                {
                    // The reader is closed even when dealAction throws; the exception then
                    // propagates to the caller.
                    reader.Close();
                }

              
            }
            catch (Exception)
            {
                throw;

            }

        }

            /// <summary>
            /// Runs the whole query through Select, so every row is read and converted before the
            /// first one is taken; the SQL passed here should limit itself, as the TOP 1 account
            /// queries do. Returns null when the result has no rows.
            /// </summary>
            public static IHashObject SelectFirstRow(this IDbContext cnn, string sql, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType commandType = CommandType.Text, bool fieldNameToLower = true)
        {
            IHashObjectList hashObjectList = cnn.Select(sql, param, dbTransaction, timeout, commandType, fieldNameToLower);
            if (hashObjectList.Count > 0)
            {
                return hashObjectList[0];
            }
            return null;
        }

        /// <summary>  
        /// 执行查询，并返回JSON格式字符串。  
        /// 格式:  
        /// [{"FieldName1": "string", "FieldName2": int},{"FieldName1": "string", "FieldName2": int}]  
        /// </summary>  
        /// <param name="sql"></param>  
        /// <returns></returns>  
        public static string QueryJsonString(this IDbContext cnn, string sql, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType mandType = CommandType.Text)
        {
            // Declared outside the using so the finally below can still reach it.
            IDataReader reader = null;
            try
            {
                using (reader = cnn.QueryDataReader(sql, param, dbTransaction, timeout, mandType))
                {
                    IList<string> arr = new List<string>();
                    int fieldCount = reader.FieldCount;
                    int index = 0;
                    // One pass over the column metadata builds a key and placeholder fragment per
                    // column, before any row is read.
                    while (index < fieldCount)
                    {
                        // Keys are always lowercased here; this method has no option to keep the
                        // original case.
                        string fieldName = reader.GetName(index).ToLower(); //列名  
                        Type type = reader.GetFieldType(index);             //列的.net类型  
                        object[] row_Vals = new object[fieldCount];
                        string item = @"""" + fieldName + @""":"; //json列名称键值对  
                        // Only string and DateTime columns are quoted; every other type is written
                        // bare through string.Format, with ToJsonValue supplying null, bool and Guid literals.
                        if (type == typeof(string) || type == typeof(DateTime))
                        {
                            //如列的类型为文本或者日期类型，则需要用双引号包裹  
                            item += "\"{" + index + "}\"";
                        }
                        else
                        {
                            //如列的类型为数字类型，则不需要双引号  
                            item += "{" + index + "}";
                        }
                        arr.Add(item);
                        index++;
                    }
                    // Worked example: columns Name (string) and Qty (int) give the template
                    // "name":"{0}","qty":{1}; a row (A"b, 3) then becomes {"name":"A\"b","qty":3}.
                    string strArr = string.Join(",", arr);
                    StringBuilder sb = new StringBuilder();
                    //循环读取结果集并将数据复制到行数组中  
                    while (reader.Read())
                    {
                        // A new value array for each row, filled by GetValues and then rewritten
                        // in place with JSON-ready values.
                        object[] row_Vals = new object[fieldCount];
                        reader.GetValues(row_Vals);
                        for (int i = 0; i < fieldCount; i++)
                        {
                            // Conversion goes by the column's declared type, not the value's, so a
                            // DBNull in a string column becomes "" while in an int column it
                            // becomes null.
                            row_Vals[i] = ToJsonValue(row_Vals[i], reader.GetFieldType(i));
                        }
                        // Values go in through string.Format after ToJsonValue has escaped or
                        // converted them to JSON literals.
                        sb.Append("{" + string.Format(strArr, row_Vals) + "},");
                    }
                    string jsonStr = sb.ToString();
                    if (!string.IsNullOrWhiteSpace(jsonStr))
                    {
                        // Drops the trailing comma left after the last object; a query with no
                        // rows yields string.Empty, not "[]".
                        return "[" + jsonStr.Substring(0, jsonStr.Length - 1) + "]";
                    }
                }
                return string.Empty;
            }
            catch
            {
                throw;
            }
            finally
            {
                // On normal exit the using block has already disposed the reader; this only closes
                // one that is still open.
                if (reader != null)
                {
                    if (!reader.IsClosed)
                    {
                        reader.Close();
                    }
                }
            }
        }


        #region 存储过程方法

        /// <summary>  
        /// 查询数据，并填充到指定的DataReader对象集合中。  
        ///  
        /// 注意:用完之后，需要手动关闭reader对象。  
        /// </summary>  
        /// <param name="sql"></param>  
        /// <param name="mandType"></param>  
        /// <param name="columnNameToLower">是否将列名转换为小写</param>  
        /// <param name="parameters"></param>  
        /// <returns></returns>  
        public static DataTable QueryDataTable(this IDbContext cnn, string sql, object param = null, IDbTransaction dbTransaction = null, int? commandTimeout = null, CommandType commandType = CommandType.Text, bool columnNameToLower = true, bool retainConnectionOpenAfterCommand = true)
        {
            // Columns are lowercased by default; the isEmptyToNull, isNoLock and ExecuteProcedure
            // paths reach this method and keep that default.
            var table = IORMContextExtensions.QueryDataTable(cnn, sql, param, dbTransaction, commandTimeout, commandType, columnNameToLower);
            // With retainConnectionOpenAfterCommand false, the context is closed once the table is
            // read; the default true leaves it as the query left it.
            if (!retainConnectionOpenAfterCommand) cnn.Close();
            return table;
        }

        /// <summary>  
        /// 执行存储过程并返回DataTable对象数组。  
        ///  
        /// 注意:用完之后，需要手动关闭DataReader对象。  
        /// </summary>  
        /// <param name="sql"></param>  
        /// <param name="mandType"></param>  
        /// <param name="columnNameToLower">是否将列名转换为小写</param>  
        /// <param name="parameters"></param>  
        /// <returns></returns>  
        public static DataTable[] ExecuteProcedureEx(this IDbContext cnn, string sql, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType commandType = CommandType.Text, bool columnNameToLower = true)
        {
            return IORMContextExtensions.ExecuteProcedureEx(cnn, sql, param, dbTransaction, timeout, commandType, columnNameToLower);
        }
        #endregion

        #region DML
        /// <summary>  
        /// 执行存储过程并返回受影响的行数。  
        ///   
        /// 如果返回0，可能是0行受影响或者异常。需要根据返回参数解析异常。  
        /// </summary>  
        /// <param name="dbConn"></param>  
        /// <param name="procedureName"></param>  
        /// <param name="parameters"></param>  
        /// <returns></returns>  
        public static int ExecuteNonQueryProcedure(this IDbContext dbConn, string procedureName, object param = null, IDbTransaction transaction = null, int? timeout = null)
        {
            // Passing CommandType.StoredProcedure makes procedureName the procedure's name rather
            // than SQL text; the count comes from this class's Execute.
            return dbConn.Execute(procedureName, param, transaction, timeout, CommandType.StoredProcedure);
        }


        /// <summary>  
        /// 执行存储过程。  
        ///   
        /// 如果返回0，可能是0行受影响或者异常。需要根据返回参数解析异常。  
        /// </summary>  
        /// <param name="dbConn"></param>  
        /// <param name="procedureName"></param>  
        /// <param name="parameters"></param>  
        /// <returns></returns>  
        public static int ExecuteReturnValueProcedure(this IDbContext dbConn, string procedureName, SqlDbParameters param = null, IDbTransaction dbTransaction = null, int? timeout = null)
        {
            return IORMContextExtensions.ExecuteReturnValueProcedure(dbConn, procedureName, param, dbTransaction, timeout);
        }
        #endregion

        /// <summary>
        /// Prepares one value for the row template. String and DateTime columns come back as
        /// escaped text that the template wraps in quotes. Other columns come back as a JSON
        /// literal or as the raw value, which string.Format renders with ToString under the current
        /// culture.
        /// </summary>
        private static object ToJsonValue(object value, Type type)
        {
            if (type == typeof(string) || type == typeof(DateTime))
            {
                // Convert.ToString turns null or DBNull into an empty string and formats a
                // DateTime by the current culture.
                string s = Convert.ToString(value);
                StringBuilder sb = new StringBuilder(s.Length);
                foreach (char c in s)
                {
                    if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                    else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                }
                return sb.ToString();
            }
            // Only non-string, non-DateTime columns reach here, so the literals below are written
            // unquoted, except the Guid, which carries its own quotes.
            if (value == null || value is DBNull) return "null";
            if (value is bool) return (bool)value ? "true" : "false";
            if (value is Guid) return "\"" + value + "\"";
            // Numbers and any other type go back unchanged and are printed bare by string.Format.
            return value;
        }

        /// <summary>
        /// Returns the open reader from QueryDataReader; the caller reads it and closes it.
        /// </summary>
        public static IDataReader QueryReader(this IDbContext cnn, string sql, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType mandType = CommandType.Text)
        {
            return cnn.QueryDataReader(sql, param, dbTransaction, timeout, mandType);
        }

        private static IHashObjectList ReaderToObjectList(IDataReader reader, bool fieldNameToLower)
        {
            return ReaderToObjectList(reader, fieldNameToLower, true);
        }

        /// <summary>
        /// Turns every row into a HashObject keyed by the names GetColumnName assigns and returns
        /// them as a list. Returns null only if throwIfNoDataTable is false and the reader or its
        /// schema is missing; Select always passes true, so it gets an exception instead. Whenever
        /// a reader exists, it is closed before this method returns.
        /// </summary>
        private static IHashObjectList ReaderToObjectList(IDataReader reader, bool fieldNameToLower, bool throwIfNoDataTable)
        {
            DataTable schemaTable = CheckSchemaTable(reader, throwIfNoDataTable);
            if (schemaTable == null)
            {
                return null;
            }
            System.Data.DataRowCollection rows = schemaTable.Rows;
            int columnCount = rows.Count;
            Dictionary<string, int> columnCountMap = new Dictionary<string, int>(columnCount);
            List<string> columnNames = new List<string>(columnCount);
            for (int i = 0; i < columnCount; i++)
            {
                string columnName = GetColumnName(rows[i], fieldNameToLower, columnCountMap);
                columnNames.Add(columnName);
            }
            HashObjectList hashObjectList = new HashObjectList(); //list<list>
            object[] results = new object[columnCount];
            try
            {
                while (reader.Read())
                {
                    reader.GetValues(results);
                    HashObject hashObject = new HashObject();
                    for (int i = 0; i < columnCount; i++)
                    {
                        string columnKey = columnNames[i];
                        hashObject[columnKey] = results[i];
                    }
                    hashObjectList.Add(hashObject);
                }
            }
            finally
            {
                reader.Close();
            }
            return hashObjectList;
        }

        /// <summary>
        /// Validates the reader before any row is read. A null reader throws or yields null; a
        /// reader without a schema is closed and then throws or yields null, so a caller that gets
        /// null never has to close anything.
        /// </summary>
        private static DataTable CheckSchemaTable(IDataReader reader, bool throwIfNoDataTable)
        {
            if (reader == null)
            {
                if (throwIfNoDataTable)
                {
                    throw new InvalidOperationException("没取到查询结果");
                }
                return null;
            }
            DataTable schemaTable = reader.GetSchemaTable();
            if (schemaTable == null)
            {
                if (throwIfNoDataTable)
                {
                    reader.Close();
                    throw new InvalidOperationException("取不到查询结果的定义");
                }
                reader.Close();
            }
            return schemaTable;
        }

        /// <summary>
        /// Gives each column a unique key. The first occurrence keeps its name and is counted in
        /// columnCountMap; later ones get the running count appended, so with lowercasing the
        /// columns Id, ID and id become id, id2 and id3.
        /// </summary>
        private static string GetColumnName(DataRow row, bool fieldNameToLower, Dictionary<string, int> columnCountMap)
        {
            // ColumnName is the schema-table column that holds each result column's name.
            string columnName = row["ColumnName"] as string;
            if (fieldNameToLower)
            {
                columnName = columnName.ToLower();
            }
            if (columnCountMap.ContainsKey(columnName))
            {
                int occurrence = columnCountMap[columnName] + 1;
                columnCountMap[columnName] = occurrence;
                columnName += occurrence.ToString();
            }
            else
            {
                columnCountMap.Add(columnName, 1);
            }
            return columnName;
        }

        public static void RedisWriteData(this IDbConnection cnn, string sql,  string keyname,RedisCoreCache cache, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType mandType = CommandType.Text, bool fieldNameToLower = true)
        {
        }

        /// <summary>
        /// QueryDataTable for callers that name Dapper's buffered: a DataTable is always read whole,
        /// so the flag changes nothing.
        /// </summary>
        public static DataTable QueryDataTable(this IDbContext cnn, string sql, object param, bool buffered, IDbTransaction dbTransaction = null, int? commandTimeout = null, CommandType commandType = CommandType.Text)
        {
            return IORMContextExtensions.QueryDataTable(cnn, sql, param, dbTransaction, commandTimeout, commandType);
        }

        /// <summary>
        /// QueryDataTable whose isEmptyToNull asks for null in place of a table without rows (the BOM trees' callers)
        /// </summary>
        public static DataTable QueryDataTable(this IDbContext cnn, string sql, object param, IDbTransaction dbTransaction, int? commandTimeout, CommandType commandType, bool isEmptyToNull)
        {
            // Reaches the main overload with the retain flag at its default, so the connection is
            // left open; with isEmptyToNull false an empty table is returned as is, and with true
            // both null and zero rows give null.
            var table = cnn.QueryDataTable(sql, param, dbTransaction, commandTimeout, commandType);
            return isEmptyToNull && (table == null || table.Rows.Count == 0) ? null : table;
        }

        /// <summary>
        /// QueryDataTable that reads without shared locks (the connection set to READ UNCOMMITTED first) when isNoLock
        /// </summary>
        public static DataTable QueryDataTable(this IDbContext cnn, string sql, object param, bool isNoLock)
        {
            // The SET statement runs as a separate command on the same context immediately before
            // the query.
            if (isNoLock) cnn.Execute("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            return cnn.QueryDataTable(sql, param);
        }

        /// <summary>
        /// Runs a stored procedure and returns its first table
        /// </summary>
        public static DataTable ExecuteProcedure(this IDbContext cnn, string procedureName, object param = null)
        {
            // Goes through the main QueryDataTable, so columns come back lowercased and the
            // connection is left as the query left it.
            return cnn.QueryDataTable(procedureName, param, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Runs a SQL script batch by batch: GO, alone on its line, ends a batch (the plug-ins' install scripts)
        /// </summary>
        public static void ExecuteCommandWithGo(this IDbContext cnn, string sql, object param = null, IDbTransaction transaction = null)
        {
            // Multiline makes ^ and $ match at each line, and IgnoreCase lets go or Go split too;
            // e.g. "CREATE TABLE t(a int)\nGO\nINSERT t VALUES(1)\ngo" splits into the CREATE
            // batch, the INSERT batch and an empty trailing piece. A GO with other text on its
            // line, such as a trailing comment, does not split.
            foreach (var batch in System.Text.RegularExpressions.Regex.Split(sql, @"^\s*GO\s*$", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // Blank pieces, such as the one after a final GO, are skipped; every batch gets
                // the same param and transaction.
                if (!string.IsNullOrWhiteSpace(batch)) cnn.Execute(batch, param, transaction);
            }
        }
    }

    #endregion
}
