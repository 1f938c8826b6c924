using System;
using Galbenia.Web.Script;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 日志项，由 LogQueue 排队后交给 LogWriter 写入日志库。
    /// Public fields, because LogWriter reads them by reflection when a write fails.
    /// </summary>
    public abstract class LogItem
    {
        public DateTime DateTime;
        /// <summary>
        /// 写入的日志库连接串，为空时写入 LogModule.ConnectionString
        /// </summary>
        public string ConnectionString;
        public string UserId;
        public string SessionId;
        public string RequestId;
        public string Url;
        public string Params;
        public string IPAddress;
        public string Domain;
        public long ElapsedMilliseconds;
        public long BusinessElapsedMilliseconds;
        /// <summary>
        /// 指定后优先于按 Url 判断的请求类型
        /// </summary>
        public int? RequestType;
        /// <summary>
        /// 额外写入的字段（会话字段等）
        /// </summary>
        public HashObject Data;
    }
}
