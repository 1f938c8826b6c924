/*
 * Routes licence debug messages to Log.Debug, using the overload with an exception only when one
 * is supplied.
 */
using System;
using Galbenia.Logging;

namespace GartaDor.SDK.Util
{
    /// <summary>
    /// 授权组件日志
    /// </summary>
    internal static class LogUtils
    {
        internal static void Debug(string message, Exception exception = null)
        {
            if (exception == null)
            {
                Log.Debug(message);
            }
            else
            {
                Log.Debug(message, exception);
            }
        }
    }
}
