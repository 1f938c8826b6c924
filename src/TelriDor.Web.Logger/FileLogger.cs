/*
 * Implements ILogger over the static Galbenia.Logging.Log, putting the entry's IdentityID in front
 * of every message and returning that ID so callers can quote it. A plain message and exception
 * are first wrapped in a new LogData. Create returns a new instance on each call.
 */
namespace TelriDor.Web.Logger
{
    using System;

    /// <summary>
    /// ILogger that forwards to Galbenia.Logging, checking the level's enabled flag first.
    /// </summary>
    public class FileLogger : ILogger
    {
        public static ILogger Create()
        {
            return new FileLogger();
        }
        /// <summary>
        /// Maps each level to the matching enabled flag; Fatal and any unlisted level both use the
        /// Fatal flag.
        /// </summary>
        public   bool IsEnabeld(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Debug:
                    return Galbenia.Logging.Log.IsDebugEnabled;
                case LogLevel.Info:
                    return Galbenia.Logging.Log.IsInfoEnabled;
                case LogLevel.Warn:
                    return Galbenia.Logging.Log.IsWarnEnabled;
                case LogLevel.Error:
                    return Galbenia.Logging.Log.IsErrorEnabled;
                case LogLevel.Fatal:
                default:
                    return Galbenia.Logging.Log.IsFatalEnabled;
            }
        }
        /// <summary>
        /// Wraps the message and exception in a new LogData and returns the ID that the other
        /// overload reports for it.
        /// </summary>
        public string Log(LogLevel level, string msg, Exception e)
        {
            LogData logData = new LogData();
            logData.Message = msg;
            logData.Exception = e;
            return Log(level,logData);
        }
        public string Log(LogLevel level, LogData logData)
        {
            // The ID is written before the message text, so file entries can be matched with
            // database rows that store the same value as LogID.
            string info = string.Format("日志ID:{0}。 {1}", logData.IdentityID, logData.Message);
            switch (level)
            {
                case LogLevel.Debug:
                    if (this.IsEnabeld(LogLevel.Debug))
                    {
                        Galbenia.Logging.Log.Debug(info, logData.Exception);
                        break;
                    }
                    break;
                case LogLevel.Info:
                    if (this.IsEnabeld(LogLevel.Info))
                    {
                        Galbenia.Logging.Log.Info(info, logData.Exception);
                        break;
                    }
                    break;
                case LogLevel.Warn:
                    if (this.IsEnabeld(LogLevel.Warn))
                    {
                        Galbenia.Logging.Log.Warn(info, logData.Exception);
                        break;
                    }
                    break;
                case LogLevel.Error:
                    if (this.IsEnabeld(LogLevel.Error))
                    {
                        Galbenia.Logging.Log.Error(info, logData.Exception);
                        break;
                    }
                    break;
                case LogLevel.Fatal:
                    if (this.IsEnabeld(LogLevel.Fatal))
                    {
                        Galbenia.Logging.Log.Fatal(info, logData.Exception);
                    }
                    break;
                // An unrecognised level is written at Info without checking any enabled flag.
                default:
                    Galbenia.Logging.Log.Info(info, logData.Exception);
                    break;
            }
            return logData.IdentityID;
        }
    }

}
