/*
 * Static logger used across the framework. Each level method checks its switch, then calls Write.
 * Write formats one entry and appends it to the text file under a lock. Unless toDb is false,
 * which only the ErrorText methods pass, Write then forwards the entry to the registered
 * GalbeniaLog. The daily roll is decided on each write from the file's last write time, not by a
 * timer.
 */
using System;
using System.IO;
using System.Text;

namespace Galbenia.Logging
{
    /// <summary>
    /// 框架日志：写入程序目录下 Logs/GalbeniaLog.txt，每天换一个文件（旧文件改名为 GalbeniaLog.txt.yyyyMMdd），
    /// 注册了 GalbeniaLog 时同时交给它写入日志库。
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Serializes the roll check and the append across threads, so two writers never both move
        /// the file or mix their text.
        /// </summary>
        private static readonly object fileLock = new object();
        /// <summary>
        /// Null until RegisterGalbeniaLog is called; while null, entries go to the text file only.
        /// </summary>
        private static GalbeniaLog galbeniaLog;

        /// <summary>
        /// Every level starts on. Setting a switch to false makes that level's methods return
        /// without writing to the file or the database.
        /// </summary>
        public static bool IsDebugEnabled { get; set; } = true;
        public static bool IsInfoEnabled { get; set; } = true;
        public static bool IsWarnEnabled { get; set; } = true;
        public static bool IsErrorEnabled { get; set; } = true;
        public static bool IsFatalEnabled { get; set; } = true;

        /// <summary>
        /// 日志同时写入日志库
        /// </summary>
        public static void RegisterGalbeniaLog(GalbeniaLog log)
        {
            galbeniaLog = log;
        }

        public static void Debug(string message)
        {
            if (IsDebugEnabled) Write("DEBUG", message, null, true);
        }

        public static void DebugFormat(string format, params object[] args)
        {
            Debug(string.Format(format, args));
        }

        public static void Debug(string message, Exception exception)
        {
            if (IsDebugEnabled) Write("DEBUG", message, exception, true);
        }

        public static void Info(string message)
        {
            if (IsInfoEnabled) Write("INFO", message, null, true);
        }

        public static void Info(string message, Exception exception)
        {
            if (IsInfoEnabled) Write("INFO", message, exception, true);
        }

        public static void Warn(string message)
        {
            if (IsWarnEnabled) Write("WARN", message, null, true);
        }

        public static void Warn(string message, Exception exception)
        {
            if (IsWarnEnabled) Write("WARN", message, exception, true);
        }

        /// <summary>
        /// The message is formatted before Error checks IsErrorEnabled, so the formatting runs even
        /// when errors are off.
        /// </summary>
        public static void ErrorFormat(string format, params object[] args)
        {
            Error(string.Format(format, args));
        }

        public static void Error(string message)
        {
            Error(message, null);
        }

        /// <summary>
        /// 记录异常: 以异常的消息为日志内容
        /// </summary>
        public static void Error(Exception exception)
        {
            // A null exception gives a null message, and AppendFormat writes that as an empty
            // message.
            Error(exception?.Message, exception);
        }

        public static void Error(string message, Exception exception)
        {
            if (IsErrorEnabled) Write("ERROR", message, exception, true);
        }

        /// <summary>
        /// Writes to the text file only, never to the log database; used when the log database
        /// itself fails.
        /// </summary>
        public static void ErrorText(string message)
        {
            ErrorText(message, null);
        }

        public static void ErrorText(string message, Exception exception)
        {
            if (IsErrorEnabled) Write("ERROR", message, exception, false);
        }

        public static void Fatal(string message, Exception exception)
        {
            if (IsFatalEnabled) Write("FATAL", message, exception, true);
        }

        private static void Write(string level, string message, Exception exception, bool toDb)
        {
            try
            {
                var text = new StringBuilder();
                // One header line: the time to milliseconds, the managed thread id in brackets,
                // the level, then the message; the exception text, if any, follows on its own
                // lines.
                text.AppendFormat("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}", DateTime.Now, Environment.CurrentManagedThreadId, level, message).AppendLine();
                if (exception != null)
                {
                    text.AppendLine(exception.ToString());
                }
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                string file = Path.Combine(dir, "GalbeniaLog.txt");
                // The roll check and the append must happen under the same lock, or another thread
                // could append between the move and the new file.
                lock (fileLock)
                {
                    Directory.CreateDirectory(dir);
                    // Rolls only when the file was last written before today. Example: a file last
                    // written yesterday is renamed with yesterday's date, and today's first entry
                    // starts a new file.
                    if (File.Exists(file) && File.GetLastWriteTime(file).Date != DateTime.Today)
                    {
                        string rolled = file + "." + File.GetLastWriteTime(file).ToString("yyyyMMdd");
                        // If a rolled file for that day already exists, the move is skipped, and
                        // today's entries are appended after the older content.
                        if (!File.Exists(rolled))
                        {
                            File.Move(file, rolled);
                        }
                    }
                    File.AppendAllText(file, text.ToString(), Encoding.UTF8);
                }
                // Forwarding happens outside the lock and after the file write. A failed file
                // write jumps to the catch, so that entry never reaches the database either.
                if (toDb && galbeniaLog != null)
                {
                    galbeniaLog.Write(level, message, exception);
                }
            }
            catch
            {
                // Logging never breaks the caller.
            }
        }
    }
}
