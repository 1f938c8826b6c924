/*
 * Takes log items that other code puts on LogQueue and writes them to log tables in a database, or
 * passes them to pluggable log managers, on one low-priority background thread. The static
 * constructor loads optional managers named in app settings and starts the thread. Each pass waits
 * on LogQueue.WaitHandle, empties LogQueue.Queue under its lock and hands the items to WriteItems.
 * WriteItems routes each item by its runtime type to a writer that fills a HashObject of column
 * values. That row is either inserted at once or, when BatchInsertCount is above 1, held in a
 * static batch list that DoMakeInsert flushes as multi-row insert statements at the end of the
 * pass. The first time a connection string is seen, its tables are created or extended and old
 * rows are trimmed, and static caches keep per-client pages, connection strings, insert templates
 * and table layouts across passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using Galbenia.Logging;
using Galbenia.Web.ApplicationConfig;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using Galbenia.Common;
using Galbenia.Configuration;
using System.Diagnostics;

namespace Galbenia.Web.Extensions.Logging
{
    public static class LogWriter
    {
        #region properties
        /// <summary>
        /// When set, web and SQL log rows go to this manager instead of the database tables.
        /// CreateNosqlLogManager sets it from config, and RegisterLogManager can replace it at run
        /// time.
        /// </summary>
        public static ILogManager LogManager { get; set; }
        /// <summary>
        /// Checked for web logs only while LogManager is null, but checked for client logs in every
        /// case. Its IsWriteMySql flag decides whether the database insert still follows the
        /// manager's write.
        /// </summary>
        public static IWeblogManager WebLogManager { get; set; }
        /// <summary>
        /// False until RefreshLogWriterConfig reads it as true, so no web log rows reach the
        /// database before that call.
        /// </summary>
        private static bool IsLogWeblog;

        private static Thread writeThread = null;
        /// <summary>
        /// Keyed by the GetItemUserID hash and holding the last text page URL seen for that client,
        /// so a later R.axd resource request can be charged to that page. The synchronized wrapper
        /// makes single reads and writes atomic.
        /// </summary>
        private static Hashtable lastPages = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Keyed by the same client hash: the last connection string that came with a session id.
        /// Web items that carry neither a connection string nor a session id borrow it.
        /// </summary>
        private static Hashtable lastConnectionStrings = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Starts at 2000. On MySQL it is replaced by the sqllog._sql column length when tables are
        /// checked. It caps stored SQL: MySQL truncates to it, other databases split into pieces of
        /// this many bytes.
        /// </summary>
        private static int maxSqlLen = 2000;
        /// <summary>
        /// Cap for weblog.params. On MySQL it is replaced by the real column length when tables are
        /// checked.
        /// </summary>
        private static int webLogParamsLen = 200;
        private static int sqlLogParamsLen = 200;
        /// <summary>
        /// The batch lists are filled only when BatchInsertCount is above 1. They are emptied by
        /// DoMakeInsert after a flush, or by WriteItems when a pass fails, so rows never carry over
        /// into the next pass.
        /// </summary>
        private static IList<HashObject> batchWebLogDataList = new List<HashObject>();
        private static IList<HashObject> batchSqlLogDataList = new List<HashObject>();
        private static IList<HashObject> batchGalbeniaLogDataList = new List<HashObject>();
        private static IList<HashObject> batchClientLogDataList = new List<HashObject>();
        /// <summary>
        /// Insert statement heads keyed by table name. Each is built from the first batch flushed
        /// for that table and reused for the life of the process, so every later batch for that
        /// table must carry the same keys in the same order.
        /// </summary>
        private static IDictionary<string, string> logTableInsertTemplates = new Dictionary<string, string>();
        private static Stopwatch _writerWatch = null;
        /// <summary>
        /// Keyed by the lower-cased connection string. An entry means the tables on that connection
        /// were checked and trimmed, so that work runs once per connection string per process.
        /// </summary>
        private static Hashtable logTablesChecked = new Hashtable();
        private const string cAjax = ".ajax";
        /// <summary>
        /// 0 until RefreshLogWriterConfig runs. 0 or 1 means each row is inserted on its own; a
        /// value N above 1 means rows are queued and sent at most N per statement.
        /// </summary>
        private static int BatchInsertCount = 0;
        private static readonly bool debugOnlineClear = AppSettings.GetBool("LogModule.DebugOnlineClear");
        /// <summary>
        /// Pause in milliseconds after each pass. A value of 0 or below falls back to 10 ms.
        /// </summary>
        private static int LogItemWriteDelay = 0;
        private static readonly bool LogItemGalbeniaLogToDB = AppSettings.GetBool("LogModule.GalbeniaLogToDB", false);
        private static readonly bool LogIpLocation = AppSettings.GetBool("LogModule.LogIpLocation", false);
        private static readonly string LogManagerType = AppSettings.GetString("LogModule.LogManagerType");
        private static readonly string WebLogManagerType = AppSettings.GetString("LogModule.WebLogManagerType");

        /// <summary>
        /// Keyed by the lower-cased database name, and filled only for SQL Server connections. It
        /// records which optional weblog and sqllog columns exist, so inserts add only those
        /// columns.
        /// </summary>
        private static IDictionary<string, LogTableInfo> profileLogTableInfo = new Dictionary<string, LogTableInfo>();

        /// <summary>
        /// Flags for optional columns found in the SQL Server log tables, one flag per table and
        /// column pair probed in CheckSql2000Table.
        /// </summary>
        private class LogTableInfo
        {
            public bool WebLogHasRequestIdField;
            public bool WebLogHasReadNetworkElapsed;
            public bool WebLogHasEndDateTime;
            public bool WebLogHasFormGuid;
            public bool SqlLogHasRequestIdField;
            public bool SqlLogHasConnectElapsedField;
            public bool SqlLogHasProcedureNameField;
        } 
        #endregion

        /// <summary>
        /// Runs on first use of LogWriter. The NoSQL manager is created before the web log manager
        /// because CreateWeblogManager does nothing once LogManager is set. If either creation
        /// throws, the exception leaves the static constructor and the type cannot be used
        /// afterwards.
        /// </summary>
        static LogWriter()
        {
            CreateNosqlLogManager();
            CreateWeblogManager();

            // The single writer thread. Because it is a background thread it does not keep the
            // process alive, and at the lowest priority it yields to request threads.
            writeThread = new Thread(DoWrite);
            writeThread.Priority = ThreadPriority.Lowest;
            writeThread.IsBackground = true;
            writeThread.Start();
            // Set only after the thread has started, so the flag does not report a running module
            // before there is a reader for the queue.
            LogQueue.LogModuleStarted = true;

            LogInfo("LogWriter 启动");
            // Only when the app setting is on is a GalbeniaLog registered with Log. Rows of that
            // kind are written by WriteGalbeniaLog to the carpalog table.
            if (LogItemGalbeniaLogToDB)
            {
                Log.RegisterGalbeniaLog(new GalbeniaLog());
                LogInfo("GalbeniaLog写入数据库");
            }
        }

        /// <summary>
        /// Reads three settings into plain static fields that the writer thread reads on its next
        /// pass without a lock. The static constructor does not call this method, so until
        /// something does, web logs stay off, batching stays off and the delay stays 0.
        /// </summary>
        public static void RefreshLogWriterConfig()
        {
            IsLogWeblog = GalbeniaConfig.GetConfig<bool>("SysConfig.LogConfig.LogWeblog", false);
            BatchInsertCount = GalbeniaConfig.GetConfig<int>("SysConfig.LogConfig.BatchInsertCount", 0);
            LogItemWriteDelay = GalbeniaConfig.GetConfig<int>("SysConfig.LogConfig.LogItemWriteDelay", 0);
        }

        /// <summary>
        /// Expects "ClassName,AssemblyName". For example, "Ns.Mgr,MyAsm" loads MyAsm and creates
        /// Ns.Mgr; parts after the second are ignored. A value that is empty or has no comma is
        /// skipped without error. A created type that is not an ILogManager leaves LogManager null
        /// because of the "as" cast.
        /// </summary>
        private static void CreateNosqlLogManager()
        {
            if (string.IsNullOrEmpty(LogManagerType)) return;
            var managerArray = LogManagerType.Split(',');
            if (managerArray.Length < 2) return;
            var className = managerArray[0];
            var classAssembly = managerArray[1];

            try
            {
                LogManager = (Assembly.Load(managerArray[1]).CreateInstance(managerArray[0]) as ILogManager);
                LogInfo("CreateNosqlLogManager 成功!");
            }
            catch (Exception ex)
            {
                // Database logging is switched off before the wrapped exception is thrown, so the
                // queue stops taking items even though the type initializer failed.
                LogQueue.LogEnabled = false;
                throw new Exception("创建日志管理对象出错，请检查Web.config中“LogModule.LogManagerType”配置是否正确", ex);
            }
        }

        /// <summary>
        /// Uses the same "ClassName,AssemblyName" format as CreateNosqlLogManager, and is skipped
        /// when LogManager is already set. A type that is not an IWeblogManager leaves the field
        /// null, so the IsRun call throws and is handled like a load failure.
        /// </summary>
        private static void CreateWeblogManager()
        {
            if (string.IsNullOrEmpty(WebLogManagerType) || LogManager!=null) return;
            var managerArray = WebLogManagerType.Split(',');
            if (managerArray.Length < 2) return;

            try
            {
                WebLogManager = (Assembly.Load(managerArray[1]).CreateInstance(managerArray[0]) as IWeblogManager);
                LogInfo("CreateWeblogManager 成功/失败=" + WebLogManager.IsRun());
            }
            catch (Exception ex)
            {
                LogQueue.LogEnabled = false;
                 throw new Exception("创建日志管理对象出错，请检查Web.config中“LogModule.WebLogManagerType”配置是否正确", ex);
            }
        }

        /// <summary>
        /// Replaces any manager loaded from config. From the next item on, web and SQL logs bypass
        /// the database tables and go through this manager.
        /// </summary>
        public static void RegisterLogManager(ILogManager logManager)
        {
            if (logManager == null)
            {
                throw new Exception("注册sqllog数据管理器sqlLogWriter不能为null");
            }
            LogManager = logManager;
            LogInfo("RegisterLogManager 成功!");
        }

        /// <summary>
        /// 提供了一个方法起点来显式启动该线程
        /// </summary>
        internal static void Start()
        {
        }

        /// <summary>
        /// Body of the writer thread. Old GalbeniaLog files are pruned once here, before the first
        /// wait, and not again during the life of the process.
        /// </summary>
        private static void DoWrite()
        {
            LogInfo("LogWriter 开始");
            CheckGalbeniaLogFile();
            
            _writerWatch = Stopwatch.StartNew();
            // This loop runs for the life of the process. IsAlive is always true
            // while the thread is checking it.
            while (writeThread.IsAlive)
            {
                // Resetting right after the wake and before the drain means an item enqueued
                // during the drain sets the handle again and is picked up next pass. An item
                // enqueued between WaitOne and Reset is still taken by the drain that follows.
                LogQueue.WaitHandle.WaitOne();
                LogQueue.WaitHandle.Reset();
                IList<LogItem> items = new List<LogItem>();
                // The lock covers only the copy into the local list. The slow database writes run
                // outside it, so producers are blocked only for the dequeue loop.
                lock (LogQueue.Queue)
                {
                    while (LogQueue.Queue.Count > 0)
                    {
                        items.Add(LogQueue.Queue.Dequeue());
                    }
                }
                WriteItems(items);

                Thread.Sleep(LogItemWriteDelay > 0 ? LogItemWriteDelay : 10);//防止Storm出队列繁忙过度消耗cpu
            }
        }

        /// <summary>
        /// Opens one helper on the master connection for the whole pass. Each item is written
        /// through it or through its own connection, and any queued batch rows are flushed after
        /// the last item. An exception from any item ends the pass, so the remaining items in that
        /// pass are not written.
        /// </summary>
        private static void WriteItems(IList<LogItem> items)
        {
            try
            {
                string masterConnectionString = LogQueue.ConnectionString;
                using (DbHelper db = new DbHelper(masterConnectionString, false, false))
                {
                    db.IsLoggingSql = false;
                    // Called every pass but returns at once after the first successful check of
                    // this connection string.
                    CheckCreateLogTables(db, masterConnectionString);
                    foreach (LogItem item in items)
                    {
                        WriteItemByDBHelper(masterConnectionString, db, item);
                    }
                    // Flushed here, after every item, so one pass sends at most ceil(rows /
                    // BatchInsertCount) statements per table.
                    if (BatchInsertCount > 1)
                    {
                        BatchWriteItems(db);
                    }
                }
            }
            catch (Exception exception)
            {
                // Rows queued earlier in a failed pass are discarded here. Without this, they
                // would be flushed with the next pass's rows and the same rows could fail again.
                batchSqlLogDataList.Clear();
                batchWebLogDataList.Clear();
                batchClientLogDataList.Clear();
                batchGalbeniaLogDataList.Clear();

                // ErrorCount is never reset here, so failures add up across passes, not in a row.
                // Once the limit is passed, logging is turned off and the queue is emptied; nothing
                // is queued after that, so this thread stays waiting.
                if (Interlocked.Increment(ref LogModuleDDL.ErrorCount) > LogModuleDDL.MaxErrorCount)
                {
                    LogQueue.LogDbEnabled = false;
                    LogQueue.LogModuleStarted = false;
                    lock (LogQueue.Queue)
                    {
                        LogQueue.Queue.Clear();
                    }
                    Log.ErrorText(string.Format("写日志失败{0}次，日志相关功能将自动停用，待运维恢复日志数据库访问并重启程序。", LogModuleDDL.MaxErrorCount), exception);
                }
                else
                {
                    Log.ErrorText(string.Format("写日志出错，第{0}次", LogModuleDDL.ErrorCount), exception);
                }
            }
        }

        /// <summary>
        /// Passes a null helper, so GetSqlLogData uses the "rowCount" key. The full SQL text goes
        /// to the manager without the length cap used for database rows.
        /// </summary>
        private static void doSqlLogManager(SqlLogItem sqlLogItem)
        {
            HashObject data = GetSqlLogData(sqlLogItem, null);
            data["_sql"] = sqlLogItem.Sql;
            LogManager.WriteSqlLog(data);
        }

        /// <summary>
        /// An item with an empty connection string, or the master one, uses the shared helper and
        /// may be batched. Any other connection string gets its own connection and is inserted at
        /// once. The web log connection string is resolved first, because it can change which
        /// branch is taken.
        /// </summary>
        private static void WriteItemByDBHelper(string masterConnectionString, DbHelper db, LogItem item)
        {
            DealWebLogItemConnectionString(item);

            string connectionString = item.ConnectionString;
            if (string.IsNullOrEmpty(connectionString) || connectionString == masterConnectionString)
            {
                WriteItem(db, item, BatchInsertCount > 1);
            }
            else
            {
                WriteCustomItem(item, connectionString);
            }
        }

        /// <summary>
        /// Only web items with no connection string and no session id borrow the connection string.
        /// The lookup uses data recorded by earlier items in BuildWeblogItem, since this runs
        /// before the current item is built.
        /// </summary>
        private static void DealWebLogItemConnectionString(LogItem item)
        {
            if (item.ConnectionString == null && item is WebLogItem)
            {
                WebLogItem weblogItem = (WebLogItem)item;
                int itemUserId = GetItemUserID(weblogItem);
                if (weblogItem.SessionId == null && lastConnectionStrings.ContainsKey(itemUserId))
                {
                    weblogItem.ConnectionString = (string)lastConnectionStrings[itemUserId];
                }
            }
        }

        /// <summary>
        /// A new connection is opened and checked per item. isBatch is false because the batch
        /// lists are flushed only against the master helper.
        /// </summary>
        private static void WriteCustomItem(LogItem item, string connectionString)
        {
            using (DbHelper db = new DbHelper(connectionString, false, false))
            {
                db.IsLoggingSql = false;
                CheckCreateLogTables(db, connectionString);
                WriteItem(db, item, false);
            }
        }

        /// <summary>
        /// Builds one error text from the item's public fields of primitive type, one "[name]
        /// value" line each. ConnectionString, null values and empty strings are skipped, and
        /// newlines in the error are flattened to spaces.
        /// </summary>
        private static void WriteItemToFile(string error, LogItem item)
        {
            StringBuilder abc = new StringBuilder();
            abc.Append("写日志出错：").Append(error.Replace('\n', ' ')).AppendLine();
            var bindflags = BindingFlags.Instance | BindingFlags.Public;
            foreach (FieldInfo property in item.GetType().GetFields(bindflags))
            {
                if (ReflectionUtils.IsPrimitiveType(property.FieldType))
                {
                    var fieldName = property.Name;
                    var propertyValue = property.GetValue(item);
                    if (fieldName != "ConnectionString" && propertyValue != null && (propertyValue.GetType() != typeof(string) ||
                                                                                     !string.IsNullOrEmpty((string)propertyValue)))
                    {
                        abc.Append("[").Append(fieldName).Append("] ").Append(propertyValue).AppendLine();
                    }
                }
            }
            Log.ErrorText(abc.ToString());
        }

        /// <summary>
        /// Picks the writer by runtime type, taking the first match in this order. Only web, SQL,
        /// client and Galbenia logs honour isBatch; the others always insert at once. An item of
        /// any other type is dropped without a trace.
        /// </summary>
        private static void WriteItem(DbHelper db, LogItem item, bool isBatch)
        {
            if (item is WebLogItem)
            {
                WriteWebLog((WebLogItem)item, db, isBatch);
            }
            else if (item is SqlLogItem)
            {
                WriteSqlLog((SqlLogItem)item, db, isBatch);
            }
            else if (item is ClientLogItem)
            {
                WriteClientLog((ClientLogItem)item, db, isBatch);
            }
            else if (item is GalbeniaLogItem)
            {
                WriteGalbeniaLog((GalbeniaLogItem)item, db, isBatch);
            }
            else if (item is ClientSpeedLogItem)
            {
                WriteClientSpeedLog((ClientSpeedLogItem)item, db);
            }
            else if (item is ExplainLogItem)
            {
                SaveExplainLog((ExplainLogItem)item, db);
            }
            else if (item is ClientInfoLogItem)
            {
                WriteClientInfoLog((ClientInfoLogItem)item, db);
            }
        }

        /// <summary>
        /// Marks the connection as checked only at the end. If the DDL step or a layout probe
        /// throws, the flag stays unset and the whole check runs again on the next pass. The six
        /// trim calls catch their own errors. Trim limits for the weblog and sqllog tables come
        /// from GalbeniaConfig; the others come from AppSettings.
        /// </summary>
        private static void CheckCreateLogTables(DbHelper db, string connectionString)
        {
            string lowerTableName = connectionString.ToLower();
            if (logTablesChecked[lowerTableName] != null) return;
            LogModuleDDL.CheckCreateLogTables(db);
            if (db.DbType == DbType.MySql)
            {
                CheckMySqlTable(db);
            }
            else if (db.DbType == DbType.SqlServer)
            {
                CheckSql2000Table(db);
            }
            ClearLogRecords(db, "LogModule.MaxGalbeniaLogRecordCount", "carpalog");
            ClearLogRecords(db, "LogModule.MaxExplainLogRecordCount", "explainlog");
            ClearLogRecordsByAppConfig(db, "weblog", "SysConfig.LogConfig.MaxWebLogRecordCount");
            ClearLogRecordsByAppConfig(db, "sqllog", "SysConfig.LogConfig.MaxSqlLogRecordCount");
            ClearLogRecords(db, "LogModule.MaxClientLogRecordCount", "clientlog");
            ClearLogRecords(db, "LogModule.MaxClientInfoRecordCount", "clientinfo");
            logTablesChecked[lowerTableName] = true;
        }

        /// <summary>
        /// Column lengths are read first and stored in process-wide fields, so the last MySQL
        /// connection checked sets the caps for all of them. Any exception stops the remaining
        /// steps, and fields already set keep their new values.
        /// </summary>
        private static void CheckMySqlTable(DbHelper db)
        {
            try
            {
                maxSqlLen = GetFieldLen(db, "sqllog", "_sql");
                webLogParamsLen = GetFieldLen(db, "weblog", "params");
                sqlLogParamsLen = GetFieldLen(db, "sqllog", "params");
                CreateMySqlLogTableField(db, "weblog", "domain", "varchar(200) comment '服务器域名'");
                CreateMySqlLogTableField(db, "weblog", "server", "varchar(50) comment '服务器主机名'");
                CreateMySqlLogTableField(db, "weblog", "requestbytes", "int(10) unsigned comment '客户端请求字节数'");
                CreateMySqlLogTableField(db, "weblog", "responsebytes", "int(10) unsigned comment '服务器返回字节数'");
                // The column definition carries ", add index(requestguid)", so a single alter
                // statement adds both the column and its index.
                CreateMySqlLogTableField(db, "weblog", "requestguid", "bigint(20) unsigned comment '请求ID', add index(requestguid)");
                CreateMySqlLogTableField(db, "weblog", "millisecond", "int(6) comment '请求时间对应的毫秒'");
                CreateMySqlLogTableField(db, "sqllog", "stack", "text comment '调用堆栈'");
                CreateMySqlLogTableField(db, "sqllog", "domain", "varchar(200) comment '服务器域名'");
                CreateMySqlLogTableField(db, "sqllog", "requestguid", "bigint(20) unsigned comment '请求ID,关联weblog表', add index(requestguid)");
            }
            catch (Exception ex)
            {
                Log.Error("GetFieldLen 出错", ex);
            }
        }

        /// <summary>
        /// Probes the SQL Server system catalog for each optional column and stores the flags under
        /// the database name. If any probe throws, no entry is stored and later rows for that
        /// database leave out every optional column.
        /// </summary>
        private static void CheckSql2000Table(DbHelper db)
        {
            try
            {
                var logTableInfo = new LogTableInfo
                {
                    WebLogHasRequestIdField = GetSql2000LogTableHasField(db, "weblog", "requestId"),
                    WebLogHasReadNetworkElapsed = GetSql2000LogTableHasField(db, "weblog", "readNetworkElapsed"),
                    WebLogHasEndDateTime = GetSql2000LogTableHasField(db, "weblog", "endDateTime"),
                    WebLogHasFormGuid = GetSql2000LogTableHasField(db, "weblog", "formGuid"),
                    SqlLogHasRequestIdField = GetSql2000LogTableHasField(db, "sqllog", "requestId"),
                    SqlLogHasConnectElapsedField = GetSql2000LogTableHasField(db, "sqllog", "connectElapsed"),
                    SqlLogHasProcedureNameField = GetSql2000LogTableHasField(db, "sqllog", "procedureName")
                };
                profileLogTableInfo[db.Connection.Database.ToLower()] = logTableInfo;
            }
            catch (Exception ex)
            {
                Log.Error("GetSqlLogHasField 出错", ex);
            }
        }

        /// <summary>
        /// MySQL's "Describe table column" returns a row only when that column exists, so a null
        /// first row means the column is absent.
        /// </summary>
        private static bool GetMySqlLogTableHasField(DbHelper db, string tableName, string fieldName)
        {
            var row = db.ExecuteFirstRowSQL(string.Format("Describe {0} {1}", tableName, fieldName));
            return row != null;
        }

        private static void CreateMySqlLogTableField(DbHelper db, string tableName, string fieldName, string fieldParams)
        {
            bool hasField = GetMySqlLogTableHasField(db, tableName, fieldName);
            if (hasField) return;
            // Adds the column only when the probe found none, so a repeat run on the same table
            // leaves it unchanged.
            db.ExecuteNonQuerySQL(string.Format("alter table {0} add column {1} {2}", tableName, fieldName, fieldParams));
        }

        private static bool GetSql2000LogTableHasField(DbHelper db, string tableName, string fieldName)
        {
            db.AddParameter("tableName", tableName);
            db.AddParameter("fieldName", fieldName);
            var row = db.ExecuteFirstRowSQL("SELECT a.Name FROM syscolumns a INNER JOIN sysobjects b ON a.ID=b.ID WHERE b.Name=@tableName AND a.Name=@fieldName");
            return row != null;
        }

        /// <summary>
        /// Reads character_maximum_length for the column from information_schema, limited to the
        /// database of the current connection.
        /// </summary>
        private static int GetFieldLen(DbHelper db, string tableName, string fieldName)
        {
            db.AddParameter("table_schema", db.Connection.Database);
            db.AddParameter("tableName", tableName);
            db.AddParameter("fieldName", fieldName);
            object scaler = db.ExecuteScalerSQL("SELECT character_maximum_length FROM information_schema.COLUMNS WHERE table_schema=@table_schema AND table_name=@tableName AND column_name=@fieldName");
            return Convert.ToInt32(scaler);
        }

        private static void LogInfo(string info)
        {
            Log.Info("[LM] " + info);
        }

        /// <summary>
        /// A hash of IP, host name and user agent joined together, used only as an in-memory key
        /// for lastPages and lastConnectionStrings. Different clients with the same three values
        /// share one key.
        /// </summary>
        private static int GetItemUserID(WebLogItem item)
        {
            return (item.IPAddress + item.HostName + item.Browser).GetHashCode();
        }

        /// <summary>
        /// With a LogManager, the row goes there and nothing reaches the database. Otherwise a
        /// running WebLogManager gets the item first, and the database insert follows only if its
        /// IsWriteMySql is true and IsLogWeblog is on.
        /// </summary>
        private static void WriteWebLog(WebLogItem item, DbHelper db, bool isBatch)
        {
            if (LogManager != null)
            {
                doWebLogManager(item);
            }
            else
            {
                if (WebLogManager != null && WebLogManager.IsRun())
                {
                    WebLogManager.WriteWebLog(item);
                    if (!WebLogManager.IsWriteMySql)
                    {
                        return;
                    }
                }
                if (!IsLogWeblog)
                    return;
                RequestType requestType = BuildWeblogItem(item);
                HashObject data = GetWebLogData(item, requestType);
                GetWebLogTableInfo(item, db, data);
                InsertWeblog(item, db, isBatch, requestType, data);
            }
        }

        /// <summary>
        /// Same URL rewriting and row building as the database path, but without the SQL Server
        /// optional columns and without a helper.
        /// </summary>
        private static void doWebLogManager(WebLogItem item)
        {
            RequestType requestType = BuildWeblogItem(item);
            HashObject data = GetWebLogData(item, requestType);
            LogManager.WriteWebLog(data);
        }

        /// <summary>
        /// Rewrites the item for storage and returns its request type. R.axd resource calls are
        /// charged to the client's last page. For example, Params "x=1&amp;r=%2Fa.js" becomes
        /// "/a.js". Ajax calls are turned into page URL plus method. For other requests an internal
        /// referrer is cut to its path, and text responses are remembered as the client's last
        /// page. An error flag overrides the type chosen.
        /// </summary>
        private static RequestType BuildWeblogItem(WebLogItem item)
        {
            var requestType = RequestType.Get;

            int userId = GetItemUserID(item);
            string url = item.Url;

            if (url.EndsWith("/R.axd"))
            {
                string args = item.Params;
                int index = args.IndexOf("r=");
                if (index >= 0)
                {
                    args = args.Substring(index + 2);
                }
                item.Params = HttpUtility.UrlDecode(args);
                string referrer = item.Referrer;
                // When a last page is known, the request is shown under that page, and an internal
                // referrer is dropped as redundant.
                if (lastPages.ContainsKey(userId))
                {
                    item.Url = (string)lastPages[userId];
                    if (SkipReferrer(referrer, item.Domain))
                    {
                        item.Referrer = null;
                    }
                }
                else
                {
                    Uri referrerUri;
                    if (!string.IsNullOrEmpty(referrer) && Uri.TryCreate(referrer, UriKind.Absolute, out referrerUri))
                    {
                        // A relative or badly formed referrer is left as it is, with the URL kept.
                        item.Url = referrerUri.AbsolutePath;
                        item.Referrer = null;
                    }
                }
                requestType = RequestType.Resource;
            }
            else if (url.Contains(cAjax))
            {
                string methodUrl, method;
                ParseMethodUrl(url, out methodUrl, out method);
                item.Url = methodUrl;
                bool isJs = method == "js";
                item.Params = isJs ? url : method;
                requestType = isJs ? RequestType.Resource : RequestType.Ajax;
                item.Referrer = null;
            }
            else
            {
                // The referrer is rewritten only when the caller did not fix the type. An external
                // referrer is kept whole; an internal absolute one keeps only its path.
                if (!item.RequestType.HasValue)
                {
                    string referrer = item.Referrer;
                    Uri referrerUri;
                    if (SkipReferrer(referrer, item.Domain) && Uri.TryCreate(referrer, UriKind.Absolute, out referrerUri))//site内部的访问相同，不必记录referrer，在站内跳转时referrer经过UrlReWrite会发生变化 
                    {
                        item.Referrer = referrerUri.AbsolutePath;
                    }
                }
                // Only text responses count as pages. Images or other payloads do not replace the
                // remembered page that later R.axd calls are attached to.
                if (item.ContentType.Contains("text/"))
                {
                    lastPages[userId] = item.Url;
                }
            }
            // Recorded after the URL rewrite, so later items without a session, handled in
            // DealWebLogItemConnectionString, reuse this connection string.
            if (item.SessionId != null && item.ConnectionString != null)
            {
                lastConnectionStrings[userId] = item.ConnectionString;
            }
            if (item.IsError)
            {
                requestType = RequestType.Error;
            }
            return requestType;
        }

        private static void InsertWeblog(WebLogItem item, DbHelper db, bool isBatch, RequestType requestType, HashObject data)
        {
            if (isBatch)
            {
                batchWebLogDataList.Add(data);
            }
            else
            {
                db.Insert("webLog", data);
            }
        }

        /// <summary>
        /// Adds the optional columns only for SQL Server, and only those found present by
        /// CheckSql2000Table for this database name. Without an entry, none are added.
        /// </summary>
        private static void GetWebLogTableInfo(WebLogItem item, DbHelper db, HashObject data)
        {
            LogTableInfo logTableInfo;
            if (db.DbType == DbType.SqlServer && profileLogTableInfo.TryGetValue(db.Connection.Database.ToLower(), out logTableInfo) && logTableInfo != null)
            {
                if (logTableInfo.WebLogHasRequestIdField)
                {
                    data["requestId"] = item.RequestId;
                }
                if (logTableInfo.WebLogHasReadNetworkElapsed)
                {
                    data["readNetworkElapsed"] = item.ReadNetworkElapsed;
                }
                if (logTableInfo.WebLogHasEndDateTime)
                {
                    data["endDateTime"] = item.EndDateTime;
                }
                if (logTableInfo.WebLogHasFormGuid)
                {
                    data["formGuid"] = item.FormGuid;
                }
            }
        }

        /// <summary>
        /// Writes into item.Data when present, so keys the item already carries are kept unless
        /// overwritten here. A RequestType set on the item wins over the computed type. Params,
        /// referrer, location and browser are cut to their column caps by CheckStr.
        /// </summary>
        private static HashObject GetWebLogData(WebLogItem item, LogWriter.RequestType requestType)
        {
            var data = item.Data != null ? item.Data : new HashObject();
            data["type"] = item.RequestType ?? (int)requestType;
            data["dateTime"] = item.DateTime;
            data["millisecond"] = item.DateTime.Millisecond;
            data["elapsed"] = item.ElapsedMilliseconds;
            data["businessElapsed"] = item.BusinessElapsedMilliseconds;
            data["status"] = item.Status;
            data["domain"] = item.Domain;
            data["url"] = item.Url;
            data["params"] = CheckStr(item.Params, webLogParamsLen);
            data["referrer"] = CheckStr(item.Referrer, 200);
            data["ipAddress"] = item.IPAddress;
            data["server"] = item.Server;
            data["requestbytes"] = item.RequestBytes;
            data["responsebytes"] = item.ResponseBytes;
            data["requestguid"] = item.RequestId;
            if (LogIpLocation)
            {
                // The loopback address is not looked up; the machine name is used instead. The
                // stored value is "processId|threadId|location", cut to 100 characters.
                string ipLocation = item.IPAddress != "127.0.0.1" ? IPSearcher.GetIPLocation(item.IPAddress) : Environment.MachineName;
                ipLocation = string.Format("{0}|{1}|{2}", item.ProcessId, item.ThreadId, ipLocation);
                data["ipLocation"] = CheckStr(ipLocation, 100);
            }
            data["browser"] = CheckStr(UserAgent.ParseBrowser(item.Browser), 200);
            return data;
        }

        /// <summary>
        /// Does nothing without a helper. On a non-MySQL helper it throws, and WriteItems counts
        /// that as a failed pass.
        /// </summary>
        private static void SaveExplainLog(ExplainLogItem item, DbHelper db = null)
        {
            if (db == null) return;
            var data = new HashObject();
            data["selecttype"] = item.SelectType;
            data["tablename"] = item.TableName;
            data["_type"] = item.Type;
            data["possiblekeys"] = item.PossibleKeys;
            data["_key"] = item.Key;
            data["keylen"] = item.KeyLen;
            data["ref"] = item.Ref;
            data["_rows"] = item.Rows;
            data["_sql"] = item.SqlString;
            data["userid"] = item.UserId;
            data["extra"] = item.Extra;
            if (db.DbType == DbType.MySql)
            {
                db.Insert("explainlog", data);
            }
            else
            {
                throw new InvalidOperationException("WriteExplainLog暂不支持非MySql数据库");
            }
        }


        /// <summary>
        /// With a LogManager, the SQL goes there untruncated. On MySQL the text is cut to maxSqlLen
        /// characters: with the default 2000, a 5000-character statement keeps its first 2000.
        /// Other databases first add their optional columns and then store every piece as its own
        /// row.
        /// </summary>
        private static void WriteSqlLog(SqlLogItem item, DbHelper db, bool isBatch = true)
        {
            if (LogManager != null)
            {
                Log.Debug("WriteSqlLog：" + LogManager.GetType());
                doSqlLogManager(item);
            }
            else
            {
                HashObject data = GetSqlLogData(item, db);
                if (db.DbType == DbType.MySql)
                {
                    Log.Debug("WriteSqlLog：(db.DbType == DbType.MySql)");
                    data["_sql"] = DbHelper.CheckParameter(CheckStr(item.Sql, maxSqlLen));
                    InsertSqlLog(db, data, isBatch);
                }
                else
                {
                    Log.Debug("WriteSqlLog：else");
                    GetSqlLogTableInfo(item, db, data);
                    // On non-MySQL databases, long SQL is split by byte length into several rows.
                    // In batch mode each piece is queued as its own copy of the row.
                    string[] sqlList = StringUtils.SplitByByte(item.Sql, maxSqlLen);
                    foreach (string sql in sqlList)
                    {
                        // Batch rows are held by reference until the flush. Without this copy,
                        // every queued piece would be the same object and would end with the last
                        // piece's _sql. Direct inserts can reuse one object because each piece is
                        // written before the next one overwrites it.
                        HashObject pieceData = data;
                        if (isBatch)
                        {
                            pieceData = new HashObject();
                            foreach (var key in data.Keys)
                            {
                                pieceData[key] = data[key];
                            }
                        }
                        pieceData["_sql"] = DbHelper.CheckParameter(sql);
                        InsertSqlLog(db, pieceData, isBatch);
                    }
                }
            }
        }

        /// <summary>
        /// Fills item.Data when present. The row-count key is "_rowCount" on SQL Server and
        /// "rowCount" otherwise, including the manager path where db is null. Error text is cut to
        /// 400 characters.
        /// </summary>
        private static HashObject GetSqlLogData(SqlLogItem item, DbHelper db)
        {
            RequestType requestType = BuildSqlLogItem(item);
            var data = item.Data != null ? item.Data : new HashObject();
            data["requestguid"] = item.RequestId;
            data["type"] = item.RequestType ?? (int)requestType;
            data["dateTime"] = item.DateTime;
            data["elapsed"] = item.ElapsedMilliseconds;
            data["domain"] = item.Domain;
            data["url"] = item.Url;
            data["stack"] = item.Stack;
            data["params"] = CheckStr(item.Params, sqlLogParamsLen);
            data["ipAddress"] = item.IPAddress;
            data["executeElapsed"] = item.ExecuteElapsedMilliseconds;
            data["fetchElapsed"] = item.FetchElapsedMilliseconds;
            data[db != null && db.DbType == DbType.SqlServer ? "_rowCount" : "rowCount"] = item.RowCount;
            data["error"] = CheckStr(item.Error, 400);
            return data;
        }

        private static void GetSqlLogTableInfo(SqlLogItem item, DbHelper db, HashObject data)
        {
            LogTableInfo logTableInfo;
            if (db != null && profileLogTableInfo.TryGetValue(db.Connection.Database.ToLower(), out logTableInfo) && logTableInfo != null)
            {
                if (logTableInfo.SqlLogHasRequestIdField)
                {
                    data["requestId"] = item.RequestId;
                }
                if (logTableInfo.SqlLogHasConnectElapsedField)
                {
                    data["connectElapsed"] = item.ConnectElapsedMilliseconds;
                }
                if (logTableInfo.SqlLogHasProcedureNameField)
                {
                    data["procedureName"] = item.ProcedureName;
                }
            }
        }

        /// <summary>
        /// A null URL becomes an empty URL and empty Params. An ajax URL is split the same way as
        /// for web logs, with the method placed in Params. Anything else keeps its URL and is typed
        /// Get.
        /// </summary>
        private static RequestType BuildSqlLogItem(SqlLogItem item)
        {
            var requestType = RequestType.Get;

            string url = item.Url;
            if (url != null)
            {
                if (url.Contains(cAjax))
                {
                    string methodUrl, method;
                    ParseMethodUrl(url, out methodUrl, out method);
                    item.Url = methodUrl;
                    item.Params = method;
                    requestType = RequestType.Ajax;
                }
            }
            else
            {
                item.Url = item.Params = string.Empty;
            }
            return requestType;
        }

        /// <summary>
        /// The default is true, but every caller in this class passes the flag explicitly.
        /// </summary>
        private static void InsertSqlLog(DbHelper db, HashObject data, bool isBatch = true)
        {
            if (isBatch)
            {
                batchSqlLogDataList.Add(data);
            }
            else
            {
                db.Insert("sqlLog", data);
            }
        }

        /// <summary>
        /// Never batched. A missing title only logs an error, and MySQL is skipped with an error,
        /// so the row is inserted only on other databases.
        /// </summary>
        private static void WriteClientSpeedLog(ClientSpeedLogItem item, DbHelper db)
        {
            var data = item.Data != null ? item.Data : new HashObject();
            data["type"] = item.RequestType;
            data["dateTime"] = item.DateTime;
            data["clientDateTime"] = item.ClientDateTime;
            data["loadElapsed"] = item.LoadElapsed;
            data["clientElapsed"] = item.ClientElapsed;
            data["clientElapsedUI"] = item.ClientElapsedUI;
            data["loadDataElapsed"] = item.LoadDataElapsed;
            data["networkElapsed"] = item.NetworkElapsed;
            data["receivePackageSize"] = item.ReceivePackageSize;
            data["title"] = item.Title;
            data["url"] = item.Url;
            data["params"] = string.IsNullOrEmpty(item.Params) ? "" : item.Params;
            data["ipAddress"] = item.IPAddress;
            data["requestId"] = item.RequestId;
            data["formGuid"] = item.FormGuid;
            data["sendPackageSize"] = item.SendPackageSize;
            data["slVersion"] = item.ClientSLVersion;

            if (item.Title == null)
            {
                Log.ErrorText("当前日志不存在title");
            }
            else if (db.DbType == DbType.MySql)
            {
                Log.ErrorText("WriteClientSpeedLog暂不支持MySql数据库");
            }
            else
            {
                db.Insert("clientLog", data);
            }
        }

        /// <summary>
        /// Fills item.Data when present. On the direct path it clears saveLogErrorToDb on the
        /// shared helper, and the flag stays off for every later statement on that helper in the
        /// pass.
        /// </summary>
        private static void WriteGalbeniaLog(GalbeniaLogItem item, DbHelper db, bool isBatch)
        {
            var data = item.Data != null ? item.Data : new HashObject();
            data["type"] = item.Type;
            data["dateTime"] = item.DateTime;
            data["content"] = item.Content;
            data["exception"] = item.Exception;
            data["ipaddress"] = item.IPAddress;
            data["isdebugenabled"] = item.IsDebugEnabled;
            data["iserrorenabled"] = item.IsErrorEnabled;
            data["isfatalenabled"] = item.IsFatalEnabled;
            data["isinfoenabled"] = item.IsInfoEnabled;
            data["iswarnenabled"] = item.IsWarnEnabled;
            if (isBatch)
            {
                batchGalbeniaLogDataList.Add(data);
            }
            else
            {
                db.saveLogErrorToDb = false;
                db.Insert("carpalog", data);
            }
        }

        /// <summary>
        /// Ignores LogManager. A running WebLogManager gets the item first, and the database row
        /// follows only when its IsWriteMySql is true. The row has just three columns and no
        /// session fields, which is why its batch flush passes hasSessionKey as false.
        /// </summary>
        private static void WriteClientLog(ClientLogItem item, DbHelper db, bool isBatch)
        {
            if (WebLogManager != null && WebLogManager.IsRun())
            {
                WebLogManager.WriteClientLog(item);
                if (!WebLogManager.IsWriteMySql)
                {
                    return;
                }
            }
            var data = new HashObject();
            data["requestguid"] = item.RequestGuid;
            data["networkelapsed"] = item.NetworkElapsed;
            data["clientelapsed"] = item.ClientElapsed;
            if (isBatch)
            {
                batchClientLogDataList.Add(data);
            }
            else
            {
                db.Insert("clientlog", data);
            }
        }

        /// <summary>
        /// Always typed 0 and never batched. MySQL is skipped with an error log instead of an
        /// insert.
        /// </summary>
        private static void WriteClientInfoLog(ClientInfoLogItem item, DbHelper db)
        {
            var data = item.Data != null ? item.Data : new HashObject();
            data["type"] = 0;
            data["dateTime"] = item.DateTime;
            data["clientDateTime"] = item.ClientDateTime;
            data["cpu"] = item.CPU;
            data["memory"] = item.Memory;
            data["otherInfo"] = item.OtherInfo;
            data["os"] = item.Os;
            data["slVersion"] = item.SlVersion;
            if (db.DbType == DbType.MySql)
            {
                Log.ErrorText("WriteClientInfoLog暂不支持MySql数据库");
            }
            else
            {
                db.Insert("clientInfo", data);
            }
        }

        /// <summary>
        /// Cuts to the first maxLength characters and passes null or short text through. For
        /// example, "abcdef" with 4 gives "abcd".
        /// </summary>
        private static string CheckStr(string str, int maxLength)
        {
            if (str == null || str.Length <= maxLength)
            {
                return str;
            }
            return str.Substring(0, maxLength);
        }

        /// <summary>
        /// True for a non-empty referrer that starts with the item's domain or with an http
        /// loopback host, meaning the visit came from inside the site. The R.axd branch then drops
        /// it, and the plain page branch keeps only its path.
        /// </summary>
        private static bool SkipReferrer(string referrer, string server)
        {
            return !string.IsNullOrEmpty(referrer) && (referrer.StartsWith(server) || referrer.StartsWith(@"http://127.0.0.1") || referrer.StartsWith(@"http://localhost"));
        }

        /// <summary>
        /// Needs at least three segments after splitting on '/', or the indexing throws. Trace for
        /// "/app/Proj/Proj.Orders.Edit.ajax/Save": the segments are "", app, Proj,
        /// Proj.Orders.Edit, Save. The method is "Save", and the dots become slashes to give
        /// "Proj/Orders/Edit.gspx". The project prefix "Proj" is cut, leaving "/Orders/Edit.gspx".
        /// With five or more segments, "/app" is put in front.
        /// </summary>
        private static void ParseMethodUrl(string methodUrl, out string url, out string method)
        {
            methodUrl = methodUrl.Replace(cAjax, string.Empty);
            string[] urlInfo = methodUrl.Split('/');
            var length = urlInfo.Length;
            method = urlInfo[length - 1];
            url = urlInfo[length - 2].Replace('.', '/') + ".gspx";
            string projectName = urlInfo[length - 3];
            url = url.Substring(projectName.Length);//取得的urlInfo第二组是projectName+"/"，导致进度条中的页面地址不对，此处需要去掉
            if (length >= 5)
            {
                url = "/" + urlInfo[length - 4] + url;//urlInfo第四组是目录名称
            }
        }
          

        /// <summary>
        /// The tables are flushed in a fixed order. saveLogErrorToDb is cleared only before the
        /// carpalog flush, so errors in the earlier three flushes keep the helper's default
        /// handling.
        /// </summary>
        private static void BatchWriteItems(DbHelper db)
        {
            DoMakeInsert(db, batchSqlLogDataList, "sqllog");
            DoMakeInsert(db, batchWebLogDataList, "weblog");
            DoMakeInsert(db, batchClientLogDataList, "clientlog", false);
            db.saveLogErrorToDb = false;
            DoMakeInsert(db, batchGalbeniaLogDataList, "carpalog");
        }

        /// <summary>
        /// Sends the template followed by comma-joined value groups, with at most BatchInsertCount
        /// groups per statement. For example, BatchInsertCount 3 and 7 rows give statements of 3, 3
        /// and 1 rows. The list is cleared only after every statement succeeds; on a throw,
        /// WriteItems clears it instead.
        /// </summary>
        private static void DoMakeInsert(DbHelper db, IList<HashObject> sqlDataList, string tableName, bool hasSessionKey = true)
        {
            if (sqlDataList.Count < 1) return;
            string template = GetInsertTemplate(sqlDataList[0], tableName, hasSessionKey);
            int curCount = 0;
            var sqlSb = new StringBuilder();
            bool escapeBackslash = db.DbType == DbType.MySql;
            for (int i = 0; i < sqlDataList.Count; i++)
            {
                // The template starts each new statement, and each later row in that statement is
                // joined with a comma.
                if (curCount > 0) sqlSb.Append(","); else sqlSb.Append(template);
                AppendDataValues(sqlDataList[i], sqlSb, hasSessionKey, escapeBackslash);
                curCount++;
                if (i == sqlDataList.Count - 1 || curCount >= BatchInsertCount)
                {
                    db.ExecuteNonQuerySQL(sqlSb.ToString());
                    curCount = 0;
                    sqlSb.Clear();
                }

            }
            sqlDataList.Clear();
        }

        /// <summary>
        /// Returns the cached head when the table already has one. Otherwise the columns are the
        /// row's keys in key order, with each session field moved, or added, at the end. This
        /// matches the value order produced by AppendDataValues.
        /// </summary>
        private static string GetInsertTemplate(HashObject data, string tableName, bool hasSessionKey)
        {
            string template;
            logTableInsertTemplates.TryGetValue(tableName, out template);
            if (!string.IsNullOrEmpty(template))
            {
                return template;
            }
            string[] fieldArray = new string[data.Count];
            data.Keys.CopyTo(fieldArray, 0);
            var fieldList = new List<string>(fieldArray);
            if (hasSessionKey)
            {
                foreach(var field in LogQueue.LogSessionFieldList)
                {
                    if (fieldList.Contains(field))
                    {
                        fieldList.Remove(field);
                    }
                    fieldList.Add(field);
                }
            }
            template = string.Format("insert into {0} ({1}) values ", tableName, string.Join(",", fieldList.ToArray()));
            // Add rather than assignment is fine here, because the early return above already
            // handles an existing key.
            logTableInsertTemplates.Add(tableName, template);
            return template;
        }

        private static void AppendDataValues(HashObject data, StringBuilder sb, bool hasSessionKey)
        {
            AppendDataValues(data, sb, hasSessionKey, false);
        }

        /// <summary>
        /// Assumes data.Keys and data.Values list the entries in the same order, since values are
        /// removed by key position. Example with session fields [s1, s2] and keys [a, s1, b]: the
        /// values come out as a, b, s1's value, then "0" for the missing s2. Strings and dates are
        /// quoted with ' swapped for `, bools become 1 or 0, listed numeric types are written raw,
        /// and any other type becomes null.
        /// </summary>
        private static void AppendDataValues(HashObject data, StringBuilder sb, bool hasSessionKey, bool escapeBackslash)
        {
            var fieldList = new List<object>(data.Values);
            string[] keyArray = new string[data.Count];
            data.Keys.CopyTo(keyArray, 0);
            var keyList = new List<string>(keyArray);
            if (hasSessionKey)
            {
                foreach (var field in LogQueue.LogSessionFieldList)
                {
                    object sessionValue = "0";
                    if (data.ContainsKey(field))
                    {
                        sessionValue = data[field];
                        // The value is taken out at this key's position, so the columns and values
                        // stay in step.
                        int index = keyList.IndexOf(field);
                        if (index >= 0)
                        {
                            keyList.RemoveAt(index);
                            fieldList.RemoveAt(index);
                        }
                    }
                    fieldList.Add(sessionValue);//sessionId和customId总是放在最后，保证在不同的日志数据中相同的SQL可达到尽量高的SQL重复率
                }
            }

            int i = 0;
            sb.Append("(");
            foreach (var value in fieldList)
            {
                if (i > 0) sb.Append(",");
                i++;
                if (value == null || DBNull.Value.Equals(value))
                {
                    sb.Append("null");
                }
                else
                {
                    var valueType = value.GetType();
                    if (valueType == typeof(string) || valueType == typeof(DateTime))
                    {
                        var formatValue = value.ToString();
                        formatValue = formatValue.Replace("'", "`");
                        if (escapeBackslash)
                        {
                            // MySQL reads a backslash inside a quoted literal as an escape by
                            // default, so each one is doubled to keep the stored text unchanged.
                            formatValue = formatValue.Replace("\\", "\\\\");
                        }
                        sb.AppendFormat("'{0}'", formatValue);
                    }
                    else if (valueType == typeof(bool))
                    {
                        sb.Append((bool)value ? "1" : "0");
                    }
                    else if (valueType == typeof(decimal) || valueType == typeof(int) || valueType == typeof(long) ||
                             valueType == typeof(ulong) || valueType == typeof(double) || valueType == typeof(short))
                    {
                        sb.Append(value);
                    }
                    else
                    {
                        sb.Append("null");
                    }
                }
            }
            sb.Append(")");
        }

        /// <summary>
        /// Runs once when the writer thread starts. A zero or missing MaxGalbeniaLogFileCount skips
        /// pruning, and errors such as a missing Logs folder are logged rather than thrown.
        /// </summary>
        private static void CheckGalbeniaLogFile()
        {
            int maxGalbeniaLogFileCount = 0;
            try
            {
                maxGalbeniaLogFileCount = GalbeniaConfig.GetConfig<int>("SysConfig.LogConfig.MaxGalbeniaLogFileCount", 0);
                if (maxGalbeniaLogFileCount > 0)
                {
                    ClearGalbeniaLogFile(maxGalbeniaLogFileCount);
                }
            }
            catch (Exception ex)
            {
                Log.Error("清除 GalbeniaLog 文件失败，MaxGalbeniaLogFileCount=" + maxGalbeniaLogFileCount, ex);
            }
        }

        /// <summary>
        /// Nested type that hides System.IO.FileInfo inside LogWriter. Date holds the file
        /// extension, which is used as the sort key.
        /// </summary>
        private class FileInfo
        {
            public string File;
            public string Date;
        }


        /// <summary>
        /// Lists the *GalbeniaLog* files in the Logs folder under the app base directory. Files
        /// with no extension or a .txt extension are never deleted. The rest are sorted by
        /// extension string, and the first ones in that order are deleted.
        /// </summary>
        private static void ClearGalbeniaLogFile(int maxGalbeniaLogFileCount)
        {
            string logDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            string[] files = Directory.GetFiles(logDir, "*GalbeniaLog*");
            int count = files.Length;
            if (files.Length <= 1) return;

            var fileList = new List<FileInfo>(count);
            foreach (var file in files)
            {
                int pos = file.LastIndexOf('.');
                var extension = pos > 0 ? file.Substring(pos + 1) : null;
                if (string.IsNullOrEmpty(extension) || extension.ToLower() == "txt")
                    continue;
                var fileInfo = new FileInfo { File = file, Date = extension };
                fileList.Add(fileInfo);
            }
            fileList.Sort((info1, info2) => string.Compare(info1.Date, info2.Date));
            int deleteCount = 0;
            // The count to delete uses every matched file, including the skipped ones, and is
            // capped by the sortable list. For example, 12 matches with max 10 gives min(12-10-1,
            // 11) = 1 deletion. A zero or negative count deletes nothing.
            count = Math.Min(count - maxGalbeniaLogFileCount - 1, fileList.Count);
            for (int i = 0; i < count; i++)
            {
                var f = fileList[i].File;
                File.Delete(f);
                deleteCount++;
            }
            if (deleteCount > 0)
            {
                LogInfo("删除 " + deleteCount + " 个 *GalbeniaLog.txt.*");
            }
        }

        /// <summary>
        /// The limit comes from AppSettings. A value of 0 or below skips trimming, and a failure is
        /// logged and does not stop the other tables from being checked.
        /// </summary>
        private static void ClearLogRecords(DbHelper db, string configName, string tableName)
        {
            int count = 0;
            try
            {
                count = AppSettings.GetInt(configName);
                if (count > 0)
                {
                    DoClearLogRecords(db, count, tableName);
                }
            }
            catch (Exception ex)
            {
                Log.Error("清除 " + tableName + " 失败，" + configName + "=" + count, ex);
            }
        }

        /// <summary>
        /// Same as ClearLogRecords, except that the limit comes from GalbeniaConfig with a default
        /// of 0, which leaves the table untrimmed.
        /// </summary>
        private static void ClearLogRecordsByAppConfig(DbHelper db, string tableName, string key)
        {
            int count = 0;
            try
            {
                count = GalbeniaConfig.GetConfig(key, 0);
                if (count > 0)
                {
                    DoClearLogRecords(db, count, tableName);
                }
            }
            catch (Exception ex)
            {
                Log.Error("清除 " + tableName + " 失败，" + key + "=" + count, ex);
            }
        }

        /// <summary>
        /// Keeps roughly the newest maxRecordCount ids and assumes ids grow with insertion. For
        /// example, max(id) 150000 with a limit of 100000 deletes id &lt;= 50000. If max(id) is at
        /// or below the limit, nothing is removed. The 600-second timeout allows for large deletes.
        /// </summary>
        private static void DoClearLogRecords(DbHelper db, int maxRecordCount, string tableName)
        {
            int maxId = db.ExecuteIntSQL("select max(id) from " + tableName);
            int minId = maxId - maxRecordCount;
            if (minId <= 0) return;
            db.CommandTimeout = 600;
            // Since maxId is an int, this holds only when max(id) equals int.MaxValue. The table
            // is then emptied completely instead of trimmed by id range.
            if (maxId >= int.MaxValue)
            {
                db.ExecuteNonQuerySQL("truncate table " + tableName);
                LogInfo(string.Format("{0}.{1} 清空了所有数据", db.Connection.Database, tableName));
            }
            else
            {
                int count = db.ExecuteNonQuerySQL("delete from " + tableName + " where id<=" + minId);
                LogInfo(string.Format("{0}.{1} 清除了 id<= {2} 的记录 {3} 条，max(id)={4}，maxRecordCount={5}", db.Connection.Database, tableName, minId, count, maxId, maxRecordCount));
            }
        }

        /// <summary>
        /// Stored as the integer "type" column of weblog and sqllog rows, so the numbers must stay
        /// fixed for rows already written.
        /// </summary>
        private enum RequestType
        {
            Get = 0,
            Resource = 1,
            Ajax = 2,
            Error = 3
        }

    }
}
