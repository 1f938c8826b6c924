/*
 * Log entry pairing a RequestGuid with client-reported network and client elapsed times.
 */
namespace Galbenia.Web.Common
{
    /// <summary>
    /// 客户端回报的请求耗时
    /// </summary>
    public class ClientLogItem : LogItem
    {
        public string RequestGuid;
        public long NetworkElapsed;
        public long ClientElapsed;
    }
}
