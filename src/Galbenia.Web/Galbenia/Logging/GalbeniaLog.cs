/*
 * Turns one log entry into a GalbeniaLogItem and queues it, so the caller never waits on the
 * database write.
 */
using System;
using Galbenia.Web.Common;

namespace Galbenia.Logging
{
    /// <summary>
    /// 把框架日志排入 LogQueue，由 LogWriter 写入日志库的 carpalog 表
    /// </summary>
    public class GalbeniaLog
    {
        public void Write(string type, string content, Exception exception)
        {
            // The current level switches of Log are copied into the item, so the writer sees them
            // as they stood when the entry was made. A null exception leaves the Exception text
            // null.
            LogQueue.Add(new GalbeniaLogItem
            {
                DateTime = DateTime.Now,
                Type = type,
                Content = content,
                Exception = exception?.ToString(),
                IsDebugEnabled = Log.IsDebugEnabled,
                IsErrorEnabled = Log.IsErrorEnabled,
                IsFatalEnabled = Log.IsFatalEnabled,
                IsInfoEnabled = Log.IsInfoEnabled,
                IsWarnEnabled = Log.IsWarnEnabled
            });
        }
    }
}
