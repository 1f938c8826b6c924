using System;
using System.Collections.Generic;

namespace TelriDor
{
    /// <summary>
    /// 日志数据对象
    /// </summary>
    public class LogData : ILogData
    {
        /// <summary>
        /// 日志类型(如：InforLog,ErrorLog等)
        /// </summary>
        public LogTypeItems LogType { get; set; }

        /// <summary>
        /// A new 32-character hex identifier without hyphens is created for every entry.
        /// </summary>
        public string IdentityID { get; set; } = Guid.NewGuid().ToString("N");

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime DateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 日志存储的连接字符串
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// 日志中包含的异常
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// 日志信息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 日志操作方法:LogHelper.Action();
        /// </summary>
        public string LoggerActionName { get; set; }

        public IDictionary<String, object> SessionItems { get; set; }

       
    }
}
