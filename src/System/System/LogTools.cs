/*
 * Appends timestamped lines to daily text files in a Logs/Ac folder under the current working
 * directory. Every write goes through WriteFile, where one lock serializes the writes across
 * threads.
 */
using System.IO;
using System.Text;

namespace System
{
    /// <summary>
    /// 日志工具类：按天写入程序目录下 Logs/Ac 的文本文件
    /// </summary>
    public static class LogTools
    {
        private static readonly object locker = new object();

        /// <summary>
        /// 日志目录
        /// </summary>
        public static string LogDirectory { get { return Path.Combine(Directory.GetCurrentDirectory(), "Logs", "Ac"); } }

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Error(this Exception exception, string message = null)
        {
            // With no message, only the exception text is logged. Otherwise the message comes
            // first and the full exception follows on a new line.
            Write("ERROR", string.IsNullOrEmpty(message) ? exception?.ToString() : $"{message}{Environment.NewLine}{exception}");
        }

        /// <summary>
        /// 写入指定名称的日志文件（如 SQL 日志），文件名为 名称_日期.txt
        /// </summary>
        internal static void WriteFile(string name, string text)
        {
            // The local date picks the file, so Info and Error lines go to a Log_ file that
            // changes each day.
            var file = Path.Combine(LogDirectory, $"{name}_{DateTime.Now:yyyy-MM-dd}.txt");
            lock (locker)
            {
                Directory.CreateDirectory(LogDirectory);
                File.AppendAllText(file, text + Environment.NewLine, Encoding.UTF8);
            }
        }

        private static void Write(string level, string message)
        {
            WriteFile("Log", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}");
        }
    }
}
