namespace Galbenia.Web.Common
{
    /// <summary>
    /// Web 日志管理器（LogModule.WebLogManagerType 配置）
    /// </summary>
    public interface IWeblogManager
    {
        /// <summary>
        /// 是否在运行
        /// </summary>
        bool IsRun();

        /// <summary>
        /// 为 true 时日志仍写入日志库
        /// </summary>
        bool IsWriteMySql { get; }

        void WriteWebLog(WebLogItem item);

        void WriteClientLog(ClientLogItem item);
    }
}
