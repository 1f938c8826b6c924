/*
 * Log entry for one client page: its load, data, UI and network times, the package sizes sent and
 * received, its title, form identifier and client version.
 */
using System;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 客户端页面速度日志
    /// </summary>
    public class ClientSpeedLogItem : LogItem
    {
        public DateTime ClientDateTime;
        public long LoadElapsed;
        public long ClientElapsed;
        public long ClientElapsedUI;
        public long LoadDataElapsed;
        public long NetworkElapsed;
        public long ReceivePackageSize;
        public long SendPackageSize;
        public string Title;
        public string FormGuid;
        public string ClientSLVersion;
    }
}
