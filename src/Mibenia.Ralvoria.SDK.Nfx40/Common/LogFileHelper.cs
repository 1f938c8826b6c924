/*
 * Appends timestamped lines to a per-day log file in a Logs folder under the application base
 * directory. The folder is created on every call, and a shared lock serializes appends. Any
 * failure is swallowed, so logging never throws to the caller.
 */
using System;
using System.IO;

namespace Mibenia.Ralvoria.SDK.Nfx40.Common
{
    /// <summary>
    /// 日志文件帮助类，日志写入程序目录下的Logs文件夹，按天一个文件
    /// </summary>
    public static class LogFileHelper
    {
        /// <summary>
        /// Guards only appends made through this class within this process; other processes writing
        /// the same file are not blocked.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// 写日志，写入失败时不影响调用方
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="msg">内容</param>
        public static void WriteLog(string title, string msg)
        {
            try
            {
                // CreateDirectory does nothing when the folder already exists, so calling it on
                // every write is harmless.
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                Directory.CreateDirectory(dir);
                // One file per calendar day, named Ralvoria_ plus yyyyMMdd, so each day's entries
                // start a new file.
                string file = Path.Combine(dir, "Ralvoria_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
                lock (lockObj)
                    File.AppendAllText(file, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {title}：{msg}{Environment.NewLine}");
            }
            catch
            {
            }
        }
    }
}
