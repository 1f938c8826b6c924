namespace TelriDor
{
    /// <summary>
    /// 日志优先级
    /// </summary>
    public enum LogLevel : int
    {

        /// <summary>
        /// 调试级
        /// </summary>
        Debug = 0,

        /// <summary>
        /// 普通级
        /// </summary>
        Info = 1,

        /// <summary>
        /// 警告级
        /// </summary>
        Warn = 2,

        /// <summary>
        /// 异常级
        /// </summary>
        Error = 3,

        /// <summary>
        /// 致命级
        /// </summary>
        Fatal = 4,
    }

}
