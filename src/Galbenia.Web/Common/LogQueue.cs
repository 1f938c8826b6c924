/*
 * Holds a bounded in-memory queue of log items between request threads and a writer thread. Add
 * drops an item when logging or the log database is off, or when the queue already holds the
 * configured maximum. Otherwise it enqueues under a lock on Queue and signals WaitHandle. The
 * static constructor reads the session-variable mapping, the client-log switch and the queue limit
 * from GalbeniaConfig, and the Init methods can be called again to reread them. LogSessionVar
 * copies the mapped session values onto a request's log item, which lives in HttpContext.Items.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Galbenia.Configuration;
using Galbenia.Web.ApplicationConfig;
using Galbenia.Web.Script;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 日志队列：请求线程排入日志项，LogWriter 的写线程取出写入日志库
    /// </summary>
    public static class LogQueue
    {
        /// <summary>
        /// This is the key under which a request's log item is stored in HttpContext.Items.
        /// </summary>
        private const string LogItemKey = "__GalbeniaLogItem";

        /// <summary>
        /// 会话变量名 到 日志字段名（SysConfig.LogConfig.LogSessionVar，如 "profileId=dbname,loginUserId=userid"）
        /// </summary>
        private static List<KeyValuePair<string, string>> logSessionVars = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Names the session key whose value, when configured, becomes the log item's
        /// ConnectionString; null or blank turns this off.
        /// </summary>
        private static string connectionStringSessionVar;
        /// <summary>
        /// This value applies until the static constructor reads
        /// SysConfig.LogConfig.LogQueueMaxLength, whose default is also 500.
        /// </summary>
        private static int maxQueueLength = 500;

        /// <summary>
        /// Add enqueues while holding a lock on this queue object.
        /// </summary>
        public static readonly Queue<LogItem> Queue = new Queue<LogItem>();

        /// <summary>
        /// 排入日志项时置位，唤醒写线程
        /// </summary>
        public static readonly ManualResetEvent WaitHandle = new ManualResetEvent(false);

        /// <summary>
        /// 日志库连接串
        /// </summary>
        public static string ConnectionString { get; set; } = AppSettings.GetString("LogModule.ConnectionString");

        public static bool LogEnabled { get; set; } = true;

        /// <summary>
        /// 配置了日志库时写库
        /// </summary>
        public static bool LogDbEnabled { get; set; } = !string.IsNullOrEmpty(ConnectionString);

        public static bool LogModuleStarted { get; set; }

        public static bool SaveClientLog { get; set; }

        /// <summary>
        /// Read once from AppSettings when the type is initialised.
        /// </summary>
        public static bool SaveResourceLog { get; set; } = AppSettings.GetBool("LogModule.SaveResourceLog");

        /// <summary>
        /// 记录用户 ID 的会话变量名（映射到 userid 字段的那个）
        /// </summary>
        public static string LogSessionUserIdKey { get; private set; }

        /// <summary>
        /// 每条日志附带的会话字段
        /// </summary>
        public static List<string> LogSessionFieldList { get; private set; } = new List<string>();

        /// <summary>
        /// Runs after the field initializers, so these configured values replace the defaults
        /// above.
        /// </summary>
        static LogQueue()
        {
            InitLogSessionVar();
            InitLogSaveClientLog();
            InitLogQueueMaxLengthLog();
        }

        /// <summary>
        /// Example: "profileId=dbname,loginUserId=userid" yields the pairs (profileId, dbname) and
        /// (loginUserId, userid), the fields dbname and userid, and LogSessionUserIdKey
        /// loginUserId.
        /// </summary>
        public static void InitLogSessionVar()
        {
            var vars = new List<KeyValuePair<string, string>>();
            var fields = new List<string>();
            string userIdKey = null;
            string setting = GalbeniaConfig.GetConfig("SysConfig.LogConfig.LogSessionVar", "");
            foreach (string pair in setting.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=');
                // Pieces without exactly one '=', such as "a" or "a=b=c", are skipped.
                if (parts.Length != 2) continue;
                string sessionKey = parts[0].Trim();
                string field = parts[1].Trim();
                vars.Add(new KeyValuePair<string, string>(sessionKey, field));
                fields.Add(field);
                // The field name matches "userid" ignoring case; if several pairs map to it, the
                // last one's session key is kept.
                if (string.Equals(field, "userid", StringComparison.OrdinalIgnoreCase))
                {
                    userIdKey = sessionKey;
                }
            }
            // The lists are built in locals and swapped in at the end, so a reread replaces the
            // whole mapping at once.
            logSessionVars = vars;
            LogSessionFieldList = fields;
            LogSessionUserIdKey = userIdKey;
            connectionStringSessionVar = GalbeniaConfig.GetConfig<string>("SysConfig.LogConfig.ConnectionStringSessionVar", null);
        }

        public static void InitLogSaveClientLog()
        {
            SaveClientLog = GalbeniaConfig.GetConfig("SysConfig.LogConfig.SaveClientLog", false);
        }

        public static void InitLogQueueMaxLengthLog()
        {
            maxQueueLength = GalbeniaConfig.GetConfig("SysConfig.LogConfig.LogQueueMaxLength", 500);
        }

        /// <summary>
        /// 队列未满时才可写日志
        /// </summary>
        public static bool CanWrittenLog(string userId)
        {
            // Unlike Add, this ignores LogDbEnabled, so a true result doesn't mean Add will keep
            // the item.
            return LogEnabled && Queue.Count < maxQueueLength;
        }

        /// <summary>
        /// 排入日志项；日志库停用时不排入
        /// </summary>
        public static void Add(LogItem item)
        {
            if (!LogEnabled || !LogDbEnabled || item == null) return;
            lock (Queue)
            {
                // At the limit the item is dropped silently.
                if (Queue.Count >= maxQueueLength) return;
                Queue.Enqueue(item);
            }
            // Signalled outside the lock; a manual-reset event stays set until it is reset.
            WaitHandle.Set();
        }

        public static LogItem GetLogItem(HttpContext context)
        {
            // A null context, a missing entry or a value that isn't a LogItem all give null.
            return context?.Items[LogItemKey] as LogItem;
        }

        public static void SetLogItem(HttpContext context, LogItem item)
        {
            context.Items[LogItemKey] = item;
        }

        /// <summary>
        /// 把配置的会话变量写入日志项的附加字段，并取会话中的连接串作为日志库
        /// </summary>
        public static void LogSessionVar(LogItem item, System.Web.SessionState.HttpSessionState session)
        {
            // Delegates to the ISession overload using the wrapper's inner session.
            LogSessionVar(item, session.Inner);
        }

        public static void LogSessionVar(LogItem item, ISession session)
        {
            // Data is created on demand so the mapped fields have somewhere to go.
            if (item.Data == null)
            {
                item.Data = new HashObject();
            }
            foreach (var pair in logSessionVars)
            {
                // A session key that is absent stores null, and a field already in Data under the
                // same name is overwritten.
                item.Data[pair.Value] = session.GetString(pair.Key);
            }
            if (!string.IsNullOrWhiteSpace(connectionStringSessionVar))
            {
                // Assigned whenever the variable is configured, even when the session holds no
                // value, replacing the item's existing connection string.
                item.ConnectionString = session.GetString(connectionStringSessionVar);
            }
        }
    }
}
