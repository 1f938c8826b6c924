/*
 * Log entry for one SQL execution: the statement or procedure name, call stack, row count, error,
 * and connect, execute and fetch times in milliseconds.
 */
namespace Galbenia.Web.Common
{
    /// <summary>
    /// 一条 SQL 执行的日志
    /// </summary>
    public class SqlLogItem : LogItem
    {
        public string Sql;
        public string Stack;
        public string ProcedureName;
        public long ExecuteElapsedMilliseconds;
        public long FetchElapsedMilliseconds;
        public long ConnectElapsedMilliseconds;
        public int RowCount;
        public string Error;
    }
}
