/*
 * Logger that writes nothing: IsEnabeld is false for every level, and both Log overloads return
 * the text "NullLogger".
 */
using System;

namespace TelriDor
{
    /// <summary>
    /// 空日志
    /// </summary>
    public class NullLogger : ILogger
    {
        /// <summary>
        /// One shared instance is enough because the class holds no state.
        /// </summary>
        public static readonly NullLogger Instance = new NullLogger();

        public bool IsEnabeld(LogLevel level)
        {
            return false;
        }

        public string Log(LogLevel level, LogData logData)
        {
            return "NullLogger";
        }

        public string Log(LogLevel level, string msg, Exception e)
        {
            return "NullLogger";
        }
    }
}
