
/*
 * Contract for a log writer: IsWrite takes a class name, and Execute writes one LogData and
 * reports success.
 */
namespace TelriDor.Web.Logger
{
    /// <summary>
    /// 写入日志的接口
    /// </summary>
    public interface ILoggerAction
    {
        bool IsWrite(string className);
        bool Execute(LogData logData);
    }
}
