/*
 * Static entry points that build a LogData for one kind of log, naming the ILoggerAction that will
 * handle it, and queue it through LoggerManager. Before queueing, Add captures the configured
 * session variables and the session's log connection string on the calling request thread. This is
 * needed because the background writer that later runs the handler has no HTTP context of its own.
 */
namespace TelriDor.Web.Logger
{
    using Galbenia.Web.Script;
    using global::TelriDor.DbConnection;
    using System;
    using System.Web;

    /// <summary>
    /// 仅用于App业务使用的日志系统类型；
    /// </summary>
    public class LogWrite
    {
        /// <summary>
        /// An entry is written only if its LoggerActionName was registered from configuration and
        /// is flagged there for writing.
        /// </summary>
        public static void Exception(string msg = "", Exception e = null, object data=null)
        {
            LogData logData = new LogData()
            {
                Message = msg,
                Exception = e,
                LoggerActionName = "ExceptionLogExecute",
                Data=data
            };
            Add(logData);
        }

        /// <summary>
        /// Uses the exception's own message as the log text, so e must not be null.
        /// </summary>
        public static void Exception(Exception e,object data=null)
        {
            Exception(e.Message, e);
        }
        /// <summary>
        /// Event entries carry no message; the dictionary in data supplies menuname, eid and ip for
        /// EventLogExecute.
        /// </summary>
        public static void Event(object data = null)
        {
            LogData logData = new LogData()
            {
                Message = string.Empty,
                Exception = null,
                LoggerActionName = "EventLogExecute",
                Data = data
            };
            Add(logData);
        }
        public static void Intercept(string msg, object data = null)
        {
            LogData logData = new LogData()
            {
                Message = msg,
                Exception = null,
                LoggerActionName = "InterceptLogExecute",
                Data = data
            };
            Add(logData);
        }
        #region 单据记录

        /// <summary>
        /// Must run on the request thread, because session values and the connection string are
        /// read from the current context here. The entry is then only queued, so this returns
        /// before anything is written.
        /// </summary>
        private static void Add(LogData logObject)
        {
            logObject.SessionItems = LogWriteHelper.GetSessionData();
            logObject.ConnectionString = ConnectionUtils.GetSessionConnectionStringForLog();
            LoggerManager.AddLog(logObject);
        }
        public static void BillOperation(object data=null)
        {
            LogData logData = new LogData()
            {
                Message = string.Empty,
                Exception = null,
                LoggerActionName = "BillOperationLogExecute",
                Data = data
            };
            Add(logData);
        }
        /// <summary>
        /// Uses the same handler as BillOperation, but LogType marks the entry as a batch delete
        /// and data is an IHashObjectList.
        /// </summary>
        public static void BillDeleteOperation(IHashObjectList data = null)
        {
            LogData logData = new LogData()
            {
                LogType = LogTypeItems.BillBatchDelete,
                Message = string.Empty,
                Exception = null,
                LoggerActionName = "BillOperationLogExecute",
                Data = data
            };
            Add(logData);
        }
        public static void BasOperation(object data=null)
        {
            LogData logData = new LogData()
            {
                Message = string.Empty,
                Exception = null,
                LoggerActionName = "BasOperateLogExecute",
                Data = data
            };
            Add(logData);
        }
        /// <summary>
        /// The data object is read by BomOperationLogExecute as a string-keyed dictionary.
        /// </summary>
        public static void BomOperation(object data=null)
        {
            LogData logData = new LogData()
            {
                Message = string.Empty,
                Exception = null,
                LoggerActionName = "BomOperationLogExecute",
                Data = data
            };
            Add(logData);
        }
        #endregion
    }

}
