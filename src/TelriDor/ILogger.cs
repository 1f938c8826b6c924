using System;

namespace TelriDor
{
    /// <summary>
    /// 日志接口
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// 是否开始了指定级别的日志
        /// </summary>
        /// <param name="level">日志级别</param>
        bool IsEnabeld(LogLevel level);

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="level">日志级别</param>
        /// <param name="logData">日志数据</param>
        string Log(LogLevel level, LogData logData);

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="level">日志级别</param>
        /// <param name="msg">日志信息</param>
        /// <param name="e">错误日志</param>
        /// <returns></returns>
        string Log(LogLevel level, string msg, Exception e);
    }
}
