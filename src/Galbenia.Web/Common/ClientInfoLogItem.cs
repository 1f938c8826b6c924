/*
 * Log entry with the client machine's clock time, CPU, memory, operating system and SlVersion
 * details.
 */
using System;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 客户端机器信息日志
    /// </summary>
    public class ClientInfoLogItem : LogItem
    {
        public DateTime ClientDateTime;
        public string CPU;
        public string Memory;
        public string OtherInfo;
        public string Os;
        public string SlVersion;
    }
}
