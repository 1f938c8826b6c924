/*
 * Log entry for one web request: request and response byte counts, server and host, referrer,
 * query string, status, error flag, content type, browser, process and thread IDs, end time and
 * form identifier.
 */
using System;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 一次 Web 请求的日志
    /// </summary>
    public class WebLogItem : LogItem
    {
        public long RequestBytes;
        public long ResponseBytes;
        public string Server;
        public DateTime EndDateTime;
        public string Referrer;
        public string QueryString;
        public bool IsError;
        public string HostName;
        public int Status;
        public string ContentType;
        public string Browser;
        public int ProcessId;
        public int ThreadId;
        public int ReadNetworkElapsed;
        public string FormGuid;
    }
}
