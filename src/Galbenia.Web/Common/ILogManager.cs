/*
 * Receives web and SQL log data as HashObject instances, one call per entry.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 取代日志库的日志管理器（LogModule.LogManagerType 配置）
    /// </summary>
    public interface ILogManager
    {
        void WriteWebLog(HashObject data);

        void WriteSqlLog(HashObject data);
    }
}
