/*
 * Appends timestamped lines to daily text files in a logs folder under the application base
 * directory, and creates the folder when needed. Debug and Info tag the message and go through a
 * private writer that takes a file-name prefix and ignores any failure. Error goes through the
 * public overload, which puts the exception message on its own line and rethrows write failures.
 * Each call opens the file, appends in UTF-8 and closes it.
 */
using System;
using System.IO;
using System.Text;

namespace S3UpdateTools
{
    public class Logs
    {
        /// <summary>
        /// This field is static, so setting LogCategory through any instance changes the one value
        /// that every instance reads.
        /// </summary>
        private static string logCategory = "logs";
        /// <summary>
        /// 日志记录类别
        /// </summary>
        public string LogCategory
        {
            get { return logCategory; }
            set { logCategory = value; }
        }

        public Logs()
        {

        }

        public Logs(string categoryname)
        {
            this.LogCategory = categoryname;
        }

        /// <summary>
        /// 增加日志
        /// </summary>
        /// <param name="logContent">日志内容</param>
        private static void addLog(string logContent, string FilePrefix)
        {
            try
            {
                DateTime d = DateTime.Now;

                string path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\logs";

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                // The leading escaped backslash puts the file inside the logs folder, and yyyyMMdd
                // gives one file per day.
                string Filename = d.ToString(@"\\" + FilePrefix + "yyyyMMdd");
                string msg = d.ToString("[HH:mm:ss] ");
                msg = msg + logContent + "\r\n";
                using (StreamWriter sw = new StreamWriter(path + Filename + ".txt", true, System.Text.Encoding.UTF8))
                {
                    sw.Write(msg);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// 增加日志
        /// </summary>
        /// <param name="logContent">日志内容</param>
        /// <param name="e">异常</param>
        public static void addLog(string logContent, Exception e)
        {
            try
            {
                DateTime d = DateTime.Now;

                string path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\logs";

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                string Filename = d.ToString(@"\\yyyyMMdd");
                string msg = d.ToString("[HH:mm:ss] ");
                msg = msg + logContent;
                // A null exception is allowed and simply adds no second line.
                if (e != null)
                    msg = msg + "\r\n" + e.Message;
                msg = msg + "\r\n";
                using (StreamWriter sw = new StreamWriter(path + Filename + ".txt", true, System.Text.Encoding.UTF8))
                {
                    sw.Write(msg);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static void Debug(string message, string FilePrefix = "")
        {
            addLog("【Debug】" + message, FilePrefix);
        }

        public static void Info(string message, string FilePrefix = "")
        {
            addLog("【Info】" + message, FilePrefix);
        }

        public static void Error(string message, Exception e)
        {
            addLog("【Error】" + message, e);
        }
    }
}
