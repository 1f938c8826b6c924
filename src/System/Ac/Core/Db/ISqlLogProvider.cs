/*
 * Declares the four SQL log sinks: executed or error, each to the log or to a text file.
 */
namespace Ac.Core.Db
{
    /// <summary>
    /// SQL日志的写入
    /// </summary>
    public interface ISqlLogProvider
    {
        void WriteExecuted(SqlLogDb log);
        void WriteExecutedToTxt(SqlLogDb log);
        void WriteError(SqlLogDb log);
        void WriteErrorToTxt(SqlLogDb log);
    }
}
