/*
 * Log entry for one framework log message: its type, content and exception text, and which log
 * levels were enabled when it was written.
 */
namespace Galbenia.Web.Common
{
    /// <summary>
    /// 框架日志（Log 写出的一条）
    /// </summary>
    public class GalbeniaLogItem : LogItem
    {
        public string Type;
        public string Content;
        public string Exception;
        public bool IsDebugEnabled;
        public bool IsErrorEnabled;
        public bool IsFatalEnabled;
        public bool IsInfoEnabled;
        public bool IsWarnEnabled;
    }
}
