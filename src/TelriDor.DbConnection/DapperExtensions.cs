/*
 * Extension methods on IDbConnection that run SQL through Dapper's SqlMapper, most of them wrapped
 * in the same logging pattern. Each wrapper sets _dbName, creates a SqlLogHelper and calls
 * BeginExecute, then runs the command. It records the row count or the error text through
 * Executing and calls EndExecute in finally with the database name, SQL and converted parameters.
 * Parameters first pass through ParamsConvert, so a SqlDbParameters object is unwrapped before
 * Dapper sees it. Results come back as Dapper objects, ADO.NET DataTables, or HashObject rows
 * built from an IDataReader with de-duplicated column names. Select_Redis and SelectAction stream
 * the rows into a cache pipeline or a callback instead of returning them.
 */
using DbType = System.Data.DbType;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using System.Diagnostics;
using Galbenia.Web.Script;
using System.Data.SqlClient;
using Galbenia.Web.Caches;
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.FrameWorks.Caching.Redis;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// Being static, the class has one copy of _dbName that every call of every method here shares.
    /// </summary>
    public static class DapperExtensions
    {
        /// <summary>
        /// Holds the database name of the latest call. Each logging wrapper assigns it from
        /// cnn.Database before running and reads it back in its finally block to pass to
        /// EndExecute.
        /// </summary>
        static string _dbName {get;set;} 

        /// <summary>
        /// Delegates to Dapper's SqlMapper.AsList. That method hands back the same instance when
        /// the source is already a List&lt;T&gt; and otherwise builds a new list from it.
        /// </summary>
        public static List<T> AsList<T>(this IEnumerable<T> source)
        {
            return SqlMapper.AsList(source);
        }

        /// <summary>
        /// 执行前参数处理 目前支持 SqlDbParameters，其余参数原样传入
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        static object ParamsConvert(object param)
        {
            object parame = null; ;
            // A null param stays null, so Dapper runs the command with no parameters.
            if (param != null)
            {
                if (param is SqlDbParameters)
                {
                    // A SqlDbParameters is replaced by whatever its GetParameters returns. Any
                    // other object is passed to Dapper unchanged.
                    parame = (param as SqlDbParameters).GetParameters();
                }
                else
                {
                    parame = param;
                }
            }
            return parame;
        }

        /// <summary>
        /// Executes a command for a query that returns the first row of result set
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="param"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="transaction"></param>
        /// <param name="commandType"></param>
        /// <returns></returns>
        public static DataRow ExecuteFirstRowSQL(this IDbConnection cnn, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
        {
            // QueryDataTable takes a non-nullable CommandType, so a missing commandType becomes
            // Text here.
            CommandType cType =  CommandType.Text;
            if (commandType.HasValue) cType = commandType.Value;

            // Every row is read into a DataTable before the count is checked. QueryDataTable does
            // its own logging, so this method adds none.
            DataTable dt = QueryDataTable(cnn, sql, param, transaction, commandTimeout, cType);
            if (dt == null) return null;

            if (dt.Rows == null) return null;
            int k = dt.Rows.Count;
            // With 3 rows returned this throws, and the message carries the SQL and the count 3.
            // With 0 rows the method returns null, and with exactly 1 it returns that row.
            if (k >= 2)
            {
                throw new InvalidOperationException(string.Format("执行SQL“{0}”时期待返回一行，现在返回了 {1} 行", sql, k));
            }
            if (k <= 0) return null;
            return dt.Rows[0];
        }

        /// <summary>
        /// 执行SQL
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="param"></param>
        /// <param name="transaction"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="commandType"></param>
        /// <returns></returns>
        public static int Execute(this IDbConnection cnn, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
        {
            // Set before the log helper starts so that the finally block logs this connection's
            // database.
            _dbName = cnn.Database;
            // A fresh helper per call brackets the command: BeginExecute before it, Executing with
            // the outcome, then EndExecute.
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();
            try
            {
                // The converted value is what Dapper receives.
                object convertedParam = ParamsConvert(param);
                int result = SqlMapper.Execute(cnn, sql, convertedParam, transaction, commandTimeout, commandType);
                // Logs the affected-row count that Dapper's Execute returns, with an empty message
                // for success.
                logHelper.Executing(result, string.Empty);
                return result;
            }
            catch (Exception ex)
            {
                // The error text is logged with a count of 0 and the exception is thrown on. The
                // finally block still runs EndExecute.
                logHelper.Executing(0, ex.Message);
                throw ex;
            }
            finally
            {
                // The parameters are converted again from the caller's original object for the log
                // entry, whether the command succeeded or failed.
                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));
            }
        }
        
        /// <summary>
        /// 执行查询SQL
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="param"></param>
        /// <param name="transaction"></param>
        /// <param name="buffered"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="commandType"></param>
        /// <returns></returns>
        public static IEnumerable<dynamic> Query(this IDbConnection cnn, string sql, object param = null, IDbTransaction transaction = null, bool buffered = true, int? commandTimeout = null, CommandType? commandType = null)
        {
            // Same logging pattern as Execute, for a query returning dynamic rows.
            _dbName = cnn.Database;
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();
            try
            {
                object convertedParam = ParamsConvert(param);
                // Each row comes back as a Dapper dynamic object whose members are the result
                // columns.
                IEnumerable<dynamic> result = SqlMapper.Query(cnn, sql, convertedParam, transaction, buffered, commandTimeout, commandType);
                // When buffered, Count() gives the full row count of the result. An unbuffered
                // sequence is left for the caller to read once, and 0 is logged for it.
                logHelper.Executing(buffered ? result.Count() : 0, string.Empty);
                return result;
            }
            catch (Exception ex)
            {
                logHelper.Executing(0, ex.Message);
                throw;
            }
            finally
            {
                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));
            }
        }



        /// <summary>
        /// 执行查询SQL
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="param"></param>
        /// <param name="transaction"></param>
        /// <param name="buffered"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="commandType"></param>
        /// <returns></returns>
        public static IEnumerable<T> Query<T>(this IDbConnection cnn, string sql, object param = null, IDbTransaction transaction = null, bool buffered = true, int? commandTimeout = null, CommandType? commandType = null)
        {
            // Same logging pattern, with rows mapped to T.
            _dbName = cnn.Database;
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();
            try
            {
                object convertedParam = ParamsConvert(param);
                // Dapper fills T's members from columns of matching name, or converts a single
                // column directly when T is a simple type.
                IEnumerable<T> result = SqlMapper.Query<T>(cnn, sql, convertedParam, transaction, buffered, commandTimeout, commandType);
                logHelper.Executing(buffered ? result.Count() : 0, string.Empty);
                return result;
            }
            catch (Exception ex)
            {
                logHelper.Executing(0, ex.Message);
                throw;
            }
            finally
            {
                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));
            }
        }

        /// <summary>
        /// Perform a multi-mapping query with two input types, using a delegate to construct the objects
        /// </summary>
        /// <typeparam name="TFirst"></typeparam>
        /// <typeparam name="TSecond"></typeparam>
        /// <typeparam name="TReturn"></typeparam>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="map"></param>
        /// <param name="param"></param>
        /// <param name="transaction"></param>
        /// <param name="buffered"></param>
        /// <param name="splitOn"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="commandType"></param>
        /// <returns></returns>
        public static IEnumerable<TReturn> Query<TFirst, TSecond, TReturn>(this IDbConnection cnn, string sql, Func<TFirst, TSecond, TReturn> map, object param = null, IDbTransaction transaction = null, bool buffered = true, string splitOn = "Id", int? commandTimeout = null, CommandType? commandType = null)
        {
            _dbName = cnn.Database;
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();
            try
            {
                object convertedParam = ParamsConvert(param);
                // Dapper splits each row at the column named by splitOn, which is "Id" by default,
                // and starts TSecond there. map then combines each TFirst and TSecond pair into
                // one TReturn.
                IEnumerable<TReturn> result = SqlMapper.Query<TFirst, TSecond, TReturn>(cnn, sql, map, convertedParam, transaction, buffered, splitOn, commandTimeout, commandType);
                logHelper.Executing(buffered ? result.Count() : 0, string.Empty);
                return result;
            }
            catch (Exception ex)
            {
                logHelper.Executing(0, ex.Message);
                throw;
            }
            finally
            {
                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));
            }
        }

        /// <summary>
        /// 执行SQL 返回单行记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="param"></param>
        /// <param name="transaction"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="commandType"></param>
        /// <returns></returns>
        public static T QuerySingle<T>(this IDbConnection cnn, string sql , object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
        {
            _dbName = cnn.Database;
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();
            try
            {
                object convertedParam = ParamsConvert(param);
                // Dapper's QuerySingle throws when the result has zero rows or more than one. The
                // catch logs that message and rethrows it.
                T result = SqlMapper.QuerySingle<T>(cnn, sql, convertedParam, transaction, commandTimeout, commandType);
                // The logged count is fixed at 1, because reaching this line means exactly one row
                // was read.
                logHelper.Executing(1, string.Empty);
                return result;
            }
            catch (Exception ex)
            {
                logHelper.Executing(0, ex.Message);
                throw;
            }
            finally
            {
                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));
            }
        }

        /// <summary>
        /// 执行SQL 返回对象集合中的第一项
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="param"></param>
        /// <param name="transaction"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="commandType"></param>
        /// <returns></returns>
        public static dynamic QueryFirstOrDefault(this IDbConnection cnn, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
        {
            _dbName = cnn.Database;
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();
            try
            {
                object convertedParam = ParamsConvert(param);
                // Returns null when the query yields no rows, and extra rows are ignored.
                dynamic result = SqlMapper.QueryFirstOrDefault(cnn, sql, convertedParam, transaction, commandTimeout, commandType);
                // Logs 1 whether or not a row was found.
                logHelper.Executing(1, string.Empty);
                return result;
            }
            catch (Exception ex)
            {
                logHelper.Executing(0, ex.Message);
                throw;
            }
            finally
            {
                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));
            }
        }

        /// <summary>
        /// 执行SQL 返回对象集合中的第一项
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="param"></param>
        /// <param name="transaction"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="commandType"></param>
        /// <returns></returns>
        public static T QueryFirstOrDefault<T>(this IDbConnection cnn, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
        {
            _dbName = cnn.Database;
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();
            try
            {
                object convertedParam = ParamsConvert(param);
                // When no row comes back the result is default(T), for example null for a class or
                // 0 for int.
                T result = SqlMapper.QueryFirstOrDefault<T>(cnn, sql, convertedParam, transaction, commandTimeout, commandType);
                logHelper.Executing(1, string.Empty);
                return result;
            }
            catch (Exception ex)
            {
                logHelper.Executing(0, ex.Message);
                throw;
            }
            finally
            {
                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));
            }
        }

        /// <summary>
        /// Returns the first column of the first row, converted to T. Unlike ExecuteSingle, errors
        /// are logged and then propagate to the caller.
        /// </summary>
        public static T ExecuteScalar<T>(this IDbConnection cnn, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
        {
            _dbName = cnn.Database;
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();
            try
            {
                object convertedParam = ParamsConvert(param);
                T result = SqlMapper.ExecuteScalar<T>(cnn, sql, convertedParam, transaction, commandTimeout, commandType);
                logHelper.Executing(1, string.Empty);
                return result;
            }
            catch (Exception ex)
            {
                logHelper.Executing(0, ex.Message);
                throw;
            }
            finally
            {
                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));
            }
        }

        /// <summary>
        /// 返回记录集的第一行第一列
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cnn"></param>
        /// <param name="defaultValue"></param>
        /// <param name="sql"></param>
        /// <param name="param"></param>
        /// <param name="dbTransaction"></param>
        /// <param name="timeout"></param>
        /// <param name="mandType"></param>
        /// <returns></returns>
        public static T ExecuteSingle<T>(this IDbConnection cnn, 
            T defaultValue,
            string sql,
            object param = null,
            IDbTransaction dbTransaction = null,
            int? timeout = null,
            System.Data.CommandType mandType = System.Data.CommandType.Text)
        {
            _dbName = cnn.Database;
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();
            try
            {
                object convertedParam = ParamsConvert(param);
                // mandType is non-nullable and defaults to Text, so this call always passes a
                // concrete command type.
                T result = SqlMapper.ExecuteScalar<T>(cnn, sql, convertedParam, dbTransaction, timeout, mandType);
                // This null check can only match when T is a reference type or a Nullable<T>.
                if (result == null)
                {
                    // The count argument is 0 on this path and the next, so the scalar itself is
                    // recorded in the message text.
                    logHelper.Executing(0, "查询值:NULL");
                    return defaultValue;
                }
                // The message holds the fixed prefix followed by the scalar's string form.
                logHelper.Executing(0, $"查询值:{result}");
                return result;
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed here, so the caller gets defaultValue. For example,
                // ExecuteSingle(-1, sql) on a failing query returns -1, and the error appears only
                // in the log.
                logHelper.Executing(0, ex.Message);
                return defaultValue;
            }
            finally
            {
                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));
            }
        }


        /// <summary>
        /// 调用Select
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="param"></param>
        /// <param name="dbTransaction"></param>
        /// <param name="timeout"></param>
        /// <param name="mandType"></param>
        /// <param name="fieldNameToLower"></param>
        public static IHashObjectList Select(this IDbConnection cnn,
            string sql,
            object param = null,
            IDbTransaction dbTransaction = null,
            int? timeout = null,
            System.Data.CommandType mandType = System.Data.CommandType.Text,
            bool fieldNameToLower = true)
        {
            // Same logging pattern, returning each row as a HashObject keyed by column name.
            _dbName = cnn.Database; 
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();
            try
            {
                object params1 = ParamsConvert(param);

                IHashObjectList result = new HashObjectList();
                // ReaderToObjectList reads every row and closes the reader. It throws when the
                // reader has no schema.
                result = ReaderToObjectList(SqlMapper.ExecuteReader(cnn,   sql, params1, dbTransaction, timeout, mandType), fieldNameToLower);
                // Logs the number of HashObject rows built.
                logHelper.Executing(result == null ? 0 : result.Count(), string.Empty);
                return result;
            }
            catch (Exception ex)
            {
                logHelper.Executing(0, ex.Message);
                throw;
            }
            finally
            {
                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));
            }
        }


        /// <summary>
        /// 调用Select_Redis
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="keyname"></param>
        /// <param name="cache"></param>
        /// <param name="param"></param>
        /// <param name="dbTransaction"></param>
        /// <param name="timeout"></param>
        /// <param name="mandType"></param>
        /// <param name="fieldNameToLower"></param>
        public static void Select_Redis(this IDbConnection cnn, string sql , string keyname
            , RedisCoreCache cache, object param = null, IDbTransaction dbTransaction = null, int? timeout = null
            , System.Data.CommandType mandType = System.Data.CommandType.Text
            , bool fieldNameToLower = true)
        {

            // Streams every row of the query into the Redis cache through pipelines and returns
            // nothing.
            _dbName = cnn.Database;
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();
            try
            {
                object params1 = ParamsConvert(param);

                // The reader stays open until the inner finally closes it after the loop.
                IDataReader _reader = SqlMapper.ExecuteReader(cnn, sql, params1, dbTransaction, timeout, mandType);

                // Throws when the reader or its schema is missing. When no schema is found the
                // reader has already been closed.
                DataTable _schemaTable = CheckSchemaTable(_reader, true);
                if (_schemaTable == null)
                    return;

                // Define column names
                DataRowCollection _allRows = _schemaTable.Rows;
                // Column names are worked out once from the schema rows, so the row loop only
                // indexes _columnNames.
                int _columnCount = _allRows.Count;
                Dictionary<string, int> _columnCountMap = new Dictionary<string, int>(_columnCount);
                List<string> _columnNames = new List<string>(_columnCount);
                for (int i = 0; i < _columnCount; i++)
                {
                    // fieldNameToLower and the shared map give duplicate names a numeric suffix.
                    // See GetColumnName.
                    string _columnName = GetColumnName(_allRows[i], fieldNameToLower, _columnCountMap);
                    _columnNames.Add(_columnName);
                }

                HashObjectList result = new HashObjectList();

                // Execute command and yield results
                object[] _buffer = new object[_columnCount];

                var watch = new Stopwatch();
                watch.Start();

                //使用管道
                try
                {
                   // qty counts rows read so far, and step counts how many batches have been
                   // flushed plus one.
                   int qty = 0;
                   int step = 1; //declared outside while to continue increasing on each iteration
                   int pipeLineCount = 200000;
                    // The first pipeline is opened before any row is read.
                    var pipe = cache.GetClient().StartPipe();
                    while (_reader.Read())
                    {
                         qty++;
                         // One buffer is reused for every row, and its values are copied into a
                         // new HashObject each time.
                         _reader.GetValues(_buffer);
                         HashObject temp = new HashObject();
                         for (int i = 0; i < _columnCount; i++)
                         {
                             string _columnName = _columnNames[i];
                             temp[_columnName] = _buffer[i];
                         }

                         //取key
                         var keyStr = temp.GetValue(keyname, "-1"); 

                        // 每 pipeLineCount 条提交一次管道
                        if (qty < (step * pipeLineCount))
                        {
                            // Each row is stored under the localized form of its keyname value and
                            // serialized as the whole HashObject. With pipeLineCount 200000, rows
                            // 1 to 199999 go here. Row 200000 fails qty < 200000 and takes the
                            // else branch.
                            pipe.Set(cache.GetLocalizedKey(keyStr), cache.Serialize(temp, temp.GetType()  ));
                        }
                        else
                        {
                            //执行入库
                            pipe.EndPipe();
                            //重新开启管道
                            pipe = cache.GetClient().StartPipe();

                            // The row that triggered the flush goes into the new pipeline, so no
                            // row is skipped. After row 200000, step becomes 2, so the next flush
                            // happens at row 400000.
                            pipe.Set(cache.GetLocalizedKey(keyStr), cache.Serialize(temp, temp.GetType()));
                            // Raising step moves the next flush point another pipeLineCount rows
                            // ahead.
                            step++;
                        }
                    }
                    //最后收尾
                    pipe.EndPipe();
                }
                finally
                {
                    // Always close the reader when it is done
                    _reader.Close();
                }
                
                watch.Stop();

                 // On success Executing is never called, so only BeginExecute and EndExecute are
                 // logged for this call.
                 return;

            }
            catch (Exception ex)
            {
                // Errors from the reader, the serializer or the pipeline are logged and rethrown
                // after the inner finally has closed the reader.
                logHelper.Executing(0, ex.Message);
                throw;
            }
            finally
            {
                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));
            }
        }

        /// <summary>
        /// 调用SelectAction
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="dealAction"></param>
        /// <param name="keyname"></param>
        /// <param name="cache"></param>
        /// <param name="param"></param>
        /// <param name="dbTransaction"></param>
        /// <param name="timeout"></param>
        /// <param name="mandType"></param>
        /// <param name="fieldNameToLower"></param>
        public static void SelectAction(this IDbConnection cnn,
            string sql, 
            Action<ICache ,IHashObject ,string > dealAction,
            string keyname,
            ICache cache,
            object param = null,
            IDbTransaction dbTransaction = null,
            int? timeout = null,
            System.Data.CommandType mandType = System.Data.CommandType.Text,
            bool fieldNameToLower = true)
        {
            // Same reader loop as Select_Redis, but each row is handed to dealAction along with
            // cache and keyname instead of being written here.
            _dbName = cnn.Database; 
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();
            try
            {
                object params1 = ParamsConvert(param);

                IDataReader _reader = SqlMapper.ExecuteReader(cnn, sql, params1, dbTransaction, timeout, mandType);

                // Throws on a missing reader or schema. This method logs no row count on success.
                DataTable _schemaTable = CheckSchemaTable(_reader, true);
                if (_schemaTable == null)
                    return;

                // Define column names
                DataRowCollection _allRows = _schemaTable.Rows;
                int _columnCount = _allRows.Count;
                Dictionary<string, int> _columnCountMap = new Dictionary<string, int>(_columnCount);
                List<string> _columnNames = new List<string>(_columnCount);
                for (int i = 0; i < _columnCount; i++)
                {
                    string _columnName = GetColumnName(_allRows[i], fieldNameToLower, _columnCountMap);
                    _columnNames.Add(_columnName);
                }

                HashObjectList result = new HashObjectList();

                // Execute command and yield results
                object[] _buffer = new object[_columnCount];

                try
                {
                    // Rows are read one at a time and none are kept once the callback returns.
                    while (_reader.Read())
                    {
                        _reader.GetValues(_buffer);
                        HashObject temp = new HashObject();
                        for (int i = 0; i < _columnCount; i++)
                        {
                            string _columnName = _columnNames[i];
                            temp[_columnName] = _buffer[i];
                        }
                        // With a null dealAction every row is still read and then discarded.
                        if (dealAction != null)
                            dealAction(cache, temp, keyname);
                    }
                }
                finally
                {
                    // Always close the reader when it is done
                    _reader.Close();
                }

                return;

            }
            catch (Exception ex)
            {
                logHelper.Executing(0, ex.Message);
                throw;
            }
            finally
            {
                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));
            }
        }

        /// <summary>
        /// 调用Select
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="param"></param>
        /// <param name="dbTransaction"></param>
        /// <param name="timeout"></param>
        /// <param name="mandType"></param>
        /// <param name="fieldNameToLower"></param>
        public static IHashObject SelectFirstRow(this IDbConnection cnn,
            string sql,
            object param = null,
            IDbTransaction dbTransaction = null,
            int? timeout = null,
            System.Data.CommandType mandType = System.Data.CommandType.Text,
            bool fieldNameToLower = true)
        {
            // Select converts the parameters again. A value that has already been converted passes
            // through unchanged unless it is itself a SqlDbParameters.
            object params1 = ParamsConvert(param);

            // All rows are read and logged before the first is picked.
            IHashObjectList result = Select(cnn, sql, params1, dbTransaction, timeout, mandType, fieldNameToLower);

            // An empty result returns null rather than throwing. Extra rows are ignored.
            if (result.Count <= 0) return null;

            return result[0];
        }

        /// <summary>
        /// 返回DataTable
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="param"></param>
        /// <param name="dbTransaction"></param>
        /// <param name="timeout"></param>
        /// <param name="mandType"></param>
        /// <returns></returns>
        public static DataTable QueryDataTable(this IDbConnection cnn, string sql,
            object param = null,
            IDbTransaction dbTransaction = null,
            int? timeout = null,
            System.Data.CommandType mandType = System.Data.CommandType.Text)
        {

            // Same logging pattern, returning the rows as a DataTable with lower-cased column
            // names.
            _dbName = cnn.Database; 
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();

            // Declared outside the try so that the finally block can close it on both success and
            // failure.
            IDataReader reader = null;
            try
            {
                object params1 = ParamsConvert(param);
                DataTable result = new DataTable();
                reader = SqlMapper.ExecuteReader(cnn,  sql, params1, dbTransaction, timeout, mandType);
                // IDataReaderToDataTable reads only the first result set and leaves the reader
                // open.
                result = IDataReaderToDataTable(reader);

                // Logs the number of rows loaded into the table.
                logHelper.Executing(result.Rows.Count, string.Empty);

                return result;
            }
            catch (Exception ex)
            {
                logHelper.Executing(0, ex.Message);

                throw;
            }
            finally
            {
                // Closes the reader only if it is still open, since it may never have been created
                // if ExecuteReader threw.
                if ((reader != null) && (!reader.IsClosed))
                    reader.Close();
                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));


            }
        }


        /// <summary>
        /// 返回多个记录集
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="sql"></param>
        /// <param name="param"></param>
        /// <param name="dbTransaction"></param>
        /// <param name="timeout"></param>
        /// <param name="mandType"></param>
        /// <returns></returns>
        public static DataTable[] ExecuteProcedureEx(this IDbConnection cnn,
           string sql,
            object param = null,
            IDbTransaction dbTransaction = null,
            int? timeout = null,
            System.Data.CommandType mandType = System.Data.CommandType.Text)
        {

            // Reads every result set of the command into its own DataTable. The default command
            // type is Text, so a procedure needs StoredProcedure passed in explicitly.
            _dbName = cnn.Database;
            SqlLogHelper logHelper = new SqlLogHelper();
            logHelper.BeginExecute();

            IDataReader reader=null ;
            try
            {
                object params1 = ParamsConvert(param);
                // One reader covers all the result sets, and NextResult walks through them.
                reader = SqlMapper.ExecuteReader(cnn,   sql, params1, dbTransaction, timeout, mandType);
                // IDataReaderToDataTables closes the reader itself, so on success the finally
                // block's IsClosed check skips the second close.
                DataTable[] dts = IDataReaderToDataTables(reader);
                // The logged count is the number of result sets, not the number of rows.
                logHelper.Executing(dts.Count(), string.Empty);

                return dts;
            }
            catch (Exception ex)
            {
                logHelper.Executing(0, ex.Message);

                throw;
            }
            finally
            {
                if ((reader != null) && (!reader.IsClosed))
                    reader.Close();

                logHelper.EndExecute(_dbName, sql, ParamsConvert(param));
            }

        }

        /// <summary>
        /// 没有返回值的存储过程，如果有 OUTPUT参数的话，要初始化 DynamicParameters  （ 参见 Dapper 说明） 
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="procedureName"></param>
        /// <param name="param"></param>
        /// <param name="dbTransaction"></param>
        /// <param name="timeout"></param>
        public static int ExecuteNonQueryProcedure(this IDbConnection dbConn, 
            string procedureName,
            object param = null,
            IDbTransaction dbTransaction = null,
            int? timeout = null
            )
        {
           // Goes through Execute with StoredProcedure, so the call is logged and returns Dapper's
           // affected-row count. Output values stay in the parameter object for the caller to read
           // afterwards.
           return dbConn.Execute(procedureName, param, dbTransaction, timeout ,System.Data.CommandType.StoredProcedure  );
        }



        /// <summary>
        /// 存储过程返回值不为空时
        /// 请先在param中初始化 returnValue参数 
        /// 默认返回值为： 参数只有 int型返回值 
        /// 如果存储过程返回值参数名称不是 returnValue ,则修改存储过程的返回值参数与 returnValue相同
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="procedureName"></param>
        /// <param name="param"></param>
        /// <param name="dbTransaction"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static int ExecuteReturnValueProcedure(this IDbConnection dbConn,
            string procedureName,
            SqlDbParameters  param=null,
            IDbTransaction dbTransaction = null,
            int? timeout = null
            )
        {
            // This empty list is used only when param is null. Otherwise the caller's own object
            // is used, so the @exec_returnValue parameter added next is still in it after the call
            // returns.
            SqlDbParameters paramList = new SqlDbParameters();

            if (param != null)
            {
                paramList = param;
            }

            //添加存储过程返回值参数
            paramList.Add("@exec_returnValue", null, DbType.Int32, ParameterDirection.ReturnValue );

            // The ReturnValue parameter added just before this call receives the procedure's
            // RETURN value when it runs.
            dbConn.ExecuteNonQueryProcedure(procedureName, paramList.GetParameters(), dbTransaction, timeout);
            // Reads that RETURN value back as an int after the procedure has finished.
            return paramList.Get<int>("@exec_returnValue");
        }

        #region ---- private method ----

        /// <summary>
        /// Throws when no schema is available, so this overload never returns null.
        /// </summary>
        private static IHashObjectList ReaderToObjectList(IDataReader reader, bool fieldNameToLower)
        {
            return ReaderToObjectList(reader, fieldNameToLower, true);
        }

        /// <summary>
        /// Turns every remaining row of the current result set into a HashObject and closes the
        /// reader when done.
        /// </summary>
        private static IHashObjectList ReaderToObjectList(IDataReader reader, bool fieldNameToLower, bool throwIfNoDataTable)
        {
            // Returns null only when throwIfNoDataTable is false and the reader or its schema is
            // missing. In that case the reader is closed, or was never there.
            DataTable _schemaTable = CheckSchemaTable(reader, throwIfNoDataTable);
            if (_schemaTable == null)
                return null;

            // Define column names
            DataRowCollection _allRows = _schemaTable.Rows;
            int _columnCount = _allRows.Count;
            // Counts how often each name has been seen, so repeats receive numbered names.
            Dictionary<string, int> _columnCountMap = new Dictionary<string, int>(_columnCount);
            List<string> _columnNames = new List<string>(_columnCount);
            for (int i = 0; i < _columnCount; i++)
            {
                string _columnName = GetColumnName(_allRows[i], fieldNameToLower, _columnCountMap);
                _columnNames.Add(_columnName);
            }

            HashObjectList result = new HashObjectList();

            // Execute command and yield results
            object[] _buffer = new object[_columnCount];

            try
            {
                while (reader.Read())
                {
                    // The shared buffer is overwritten on each Read, which is why the values are
                    // copied into a new HashObject before the next row.
                    reader.GetValues(_buffer);
                    HashObject temp = new HashObject();
                    for (int i = 0; i < _columnCount; i++)
                    {
                        string _columnName = _columnNames[i];
                        temp[_columnName] = _buffer[i];
                    }
                    // Rows keep the order the reader returned them in.
                    result.Add(temp);
                }
            }
            finally
            {
                // Always close the reader when it is done
                reader.Close();
            }
            // An empty result set gives an empty list, not null.
            return result;
        }

        /// <summary>
        /// A null reader throws or returns null, depending on throwIfNoDataTable. A reader without
        /// a schema is closed first and then throws or returns null. With a schema, the reader
        /// stays open for the caller.
        /// </summary>
        private static DataTable CheckSchemaTable(IDataReader reader, bool throwIfNoDataTable)
        {
            if (reader == null)
            {
                if (throwIfNoDataTable)
                    throw new InvalidOperationException("没取到查询结果");
                return null;
            }
            DataTable _schemaTable = reader.GetSchemaTable();
            if (_schemaTable == null)
            {
                if (throwIfNoDataTable)
                {
                    reader.Close();
                    throw new InvalidOperationException("取不到查询结果的定义");
                }
                reader.Close();
            }
            return _schemaTable;
        }

        /// <summary>
        /// Builds a unique key for one schema row. With fieldNameToLower true, the columns Id,
        /// Name, ID and id become id, name, id2 and id3. Without lowering, Id and ID stay distinct,
        /// because the map compares names case-sensitively.
        /// </summary>
        private static string GetColumnName(DataRow row, bool fieldNameToLower, Dictionary<string, int> columnCountMap)
        {
            // Each schema-table row describes one result column, and its "ColumnName" field holds
            // the name as the query returned it.
            string _columnName = row["ColumnName"] as string;
            if (fieldNameToLower)
                _columnName = _columnName.ToLower();

            // The first occurrence keeps its plain name and records a count of 1. Each later one
            // raises the count and appends it.
            if (columnCountMap.ContainsKey(_columnName))
            {
                int count = columnCountMap[_columnName] + 1;
                columnCountMap[_columnName] = count;
                _columnName = _columnName + count.ToString();
            }
            else
            {
                columnCountMap.Add(_columnName, 1);
            }
            return _columnName;
        }
        
       // 把一个IDataReader全部读到一个DataTable中
        private static DataTable IDataReaderToDataTable(IDataReader reader)
        {
            // Builds the table's columns from the reader's field metadata first, then loads the
            // rows.
            DataTable dt = new DataTable();
            int fieldCount = reader.FieldCount;
            //构建Table结构
            for (int i = 0; i < fieldCount; ++i)
            {
                // Column names are always lower-cased here, with no option to keep their case. A
                // repeated name, including one that differs only in case, gets a counter suffix.
                string _columnName = reader.GetName(i).ToLower();
                // Columns named id2, id and id become id2, id and id3. The loop keeps incrementing
                // past any suffixed name that is already taken.
                string _baseName = _columnName;
                int _count = 1;
                while (dt.Columns.Contains(_columnName))
                    _columnName = _baseName + (++_count).ToString();
                // Each column takes the reader's field type, so loaded values keep their CLR
                // types.
                dt.Columns.Add(_columnName, reader.GetFieldType(i));
            }

            // BeginLoadData suspends notifications, index maintenance and constraint checks until
            // EndLoadData, which speeds up bulk loading.
            dt.BeginLoadData();
            object[] values = new object[fieldCount];
            while (reader.Read())
            {
                //读取一行数据
                reader.GetValues(values);
                // Passing true accepts the changes, so loaded rows are Unchanged. Because the
                // table has no primary key, each call adds a new row.
                dt.LoadDataRow(values, true);
            }

            dt.EndLoadData();

            return dt;
        }

        // 把一个IDataReader全部读到一个DataTable数组中
        private static DataTable[] IDataReaderToDataTables(IDataReader reader)
        {
            IList<DataTable> tables = new List<DataTable>();
          
            try
            {
                // The do-while converts the current result set before asking for the next, so a
                // command yields at least one table even if it is empty.
                do
                {
                    DataTable dt = IDataReaderToDataTable(reader);                    
                    tables.Add(dt);
 
                } while (reader.NextResult());
            }
            finally
            {
                // The reader is closed even when converting a result set throws.
                reader.Close();
            }

            // Copies the collected tables into an array in the order the result sets arrived.
            DataTable[] result = new DataTable[tables.Count];
            tables.CopyTo(result, 0);

            return result;
        }
        #endregion
    }

}
