/*
 * Adds level-named shortcut methods to any ILogger: plain, exception-only and
 * message-plus-exception forms for Debug, Info, Warn, Error and Fatal, and string.Format variants
 * for Debug, Info and Error only. Each method asks IsEnabeld for its level, directly or through
 * another overload, before calling the logger's Log(level, msg, e). A disabled level therefore
 * skips formatting and writing and yields string.Empty. When the level is enabled, the returned
 * string is whatever that Log call returns. With NullLogger every level is disabled, so every
 * shortcut returns string.Empty.
 */
using System;

namespace TelriDor
{
    /// <summary>
    /// 日志记录扩展
    /// </summary>
    public static class LoggerExtension
    {
        /// <summary>
        /// 调试
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="log"></param>
        public static string Debug(this ILogger logger, string log)
        {
            // The level check comes first, so a disabled Debug level never reaches Log and the
            // caller receives string.Empty rather than the logger's return value.
            if (logger.IsEnabeld(LogLevel.Debug))
            {
                // Message-only form: the exception argument is filled with null.
                return logger.Log(LogLevel.Debug, log, null);
            }
            return string.Empty;
        }
        #region 格式化


        /// <summary>
        /// 调试
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        public static string DebugFormat(this ILogger logger, string msg, params object[] args)
        {
            // string.Format runs only inside the enabled branch; for example msg "id={0}, qty={1}"
            // with args 7 and 3 logs "id=7, qty=3".
            if (logger.IsEnabeld(LogLevel.Debug))
            {
                // A placeholder without a matching argument, such as {2} with only two args, makes
                // string.Format throw a FormatException, but only when Debug is enabled.
                string log = string.Format(msg, args);
                return logger.Log(LogLevel.Debug, log, null);
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// 调试
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="e"></param>
        public static string Debug(this ILogger logger, Exception e)
        {
            if (logger.IsEnabeld(LogLevel.Debug))
            {
                // Exception-only form: Log receives a null message together with the exception.
                return logger.Log(LogLevel.Debug, null, e);
            }
            return string.Empty;
        }
        /// <summary>
        /// 调试
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="log"></param>
        /// <param name="e"></param>
        public static string Debug(this ILogger logger, string log, Exception e)
        {
            // Message and exception go to Log in a single call.
            if (logger.IsEnabeld(LogLevel.Debug))
            {
                return logger.Log(LogLevel.Debug, log, e);
            }
            return string.Empty;
        }
        #region Info
        /// <summary>
        /// 普通消息
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="log"></param>
        public static string Info(this ILogger logger, string log)
        {
            // Same check-then-log pattern as Debug, tested against LogLevel.Info.
            if (logger.IsEnabeld(LogLevel.Info))
            {
                return logger.Log(LogLevel.Info, log, null);
            }
            return string.Empty;
        }
        #region 格式化
        /// <summary>
        /// 普通消息
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        public static string InfoFormat(this ILogger logger, string msg, params object[] args)
        {
            if (logger.IsEnabeld(LogLevel.Info))
            {
                // With Info disabled, string.Format is never called, so formatting is paid for
                // only on entries that are written.
                string log = string.Format(msg, args);
                return logger.Log(LogLevel.Info, log, null);
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// 普通消息
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="e"></param>
        public static string Info(this ILogger logger, Exception e)
        {
            if (logger.IsEnabeld(LogLevel.Info))
            {
                return logger.Log(LogLevel.Info, null, e);
            }
            return string.Empty;
        }
        /// <summary>
        /// 普通消息
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="log"></param>
        /// <param name="e"></param>
        public static string Info(this ILogger logger, string log, Exception e)
        {
            // Either the message or the exception may be null; both are passed on to Log
            // unchanged.
            if (logger.IsEnabeld(LogLevel.Info))
            {
                return logger.Log(LogLevel.Info, log, e);
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// 警告
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="log"></param>
        public static string Warn(this ILogger logger, string log)
        {
            // Warn has no Format variant, so callers must build the text themselves before calling
            // this method.
            if (logger.IsEnabeld(LogLevel.Warn))
            {
                return logger.Log(LogLevel.Warn, log, null);
            }
            return string.Empty;
        }
        /// <summary>
        /// 警告
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="e"></param>
        public static string Warn(this ILogger logger, Exception e)
        {
            if (logger.IsEnabeld(LogLevel.Warn))
            {
                return logger.Log(LogLevel.Warn, null, e);
            }
            return string.Empty;
        }
        /// <summary>
        /// 警告
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="log"></param>
        /// <param name="e"></param>
        public static string Warn(this ILogger logger, string log, Exception e)
        {
            if (logger.IsEnabeld(LogLevel.Warn))
            {
                return logger.Log(LogLevel.Warn, log, e);
            }
            return string.Empty;
        }
        #region Error

        /// <summary>
        /// 错误
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="log"></param>
        public static string Error(this ILogger logger, string log)
        {
            // When IsEnabeld(Error) is false, nothing is logged and string.Empty is returned, as
            // at every other level.
            if (logger.IsEnabeld(LogLevel.Error))
            {
                return logger.Log(LogLevel.Error, log, null);
            }
            return string.Empty;
        }

        #region 格式化
        /// <summary>
        /// 错误
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        public static string ErrorFormat(this ILogger logger, string msg, params object[] args)
        {
            if (logger.IsEnabeld(LogLevel.Error))
            {
                // Formatted as in DebugFormat, and the same FormatException applies when
                // placeholders and arguments do not match and Error is enabled.
                string log = string.Format(msg, args);
                return logger.Log(LogLevel.Error, log, null);
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// 错误
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="e"></param>
        public static string Error(this ILogger logger, Exception e)
        {
            if (logger.IsEnabeld(LogLevel.Error))
            {
                return logger.Log(LogLevel.Error, null, e);
            }
            return string.Empty;
        }
        /// <summary>
        /// 错误
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="log"></param>
        /// <param name="e"></param>
        public static string Error(this ILogger logger, string log, Exception e)
        {
            if (logger.IsEnabeld(LogLevel.Error))
            {
                return logger.Log(LogLevel.Error, log, e);
            }
            return string.Empty;
        }
        /// <summary>
        /// 错误（异常在前）
        /// </summary>
        public static string Error(this ILogger logger, Exception e, string log)
        {
            // This overload takes the exception first, swaps the arguments and delegates to
            // Error(log, e), so the Error level check and the return value both come from that
            // method.
            return logger.Error(log, e);
        }
        #endregion

        /// <summary>
        /// 严重错误
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="log"></param>
        public static string Fatal(this ILogger logger, string log)
        {
            // Fatal goes through IsEnabeld like every other level, so a logger can switch even
            // fatal entries off, as NullLogger does.
            if (logger.IsEnabeld(LogLevel.Fatal))
            {
                return logger.Log(LogLevel.Fatal, log, null);
            }
            return string.Empty;
        }
        /// <summary>
        /// 严重错误
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="e"></param>
        public static string Fatal(this ILogger logger, Exception e)
        {
            // Exception-only Fatal passes a null message, like the other exception-only forms.
            if (logger.IsEnabeld(LogLevel.Fatal))
            {
                return logger.Log(LogLevel.Fatal, null, e);
            }
            return string.Empty;
        }
        /// <summary>
        /// 严重错误
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="log"></param>
        /// <param name="e"></param>
        public static string Fatal(this ILogger logger, string log, Exception e)
        {
            if (logger.IsEnabeld(LogLevel.Fatal))
            {
                return logger.Log(LogLevel.Fatal, log, e);
            }
            return string.Empty;
        }
    }
}
