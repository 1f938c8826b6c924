/*
 * Queues a SQL log entry for a finished command when it failed, or when SQL logging is on and the
 * command ran at least the threshold. It reads the command's outcome from fields set earlier on
 * the same instance.
 */
using System;
using System.Data;
using Galbenia.Web.Common;

namespace TelriDor.DbConnection
{
    public partial class SqlLogHelper
    {
        /// <summary>
        /// 写SQL日志: 开启 LogSql 且执行时间不小于 LogSqlElapsedThreshold, 或执行出错时, 排入框架日志队列
        /// </summary>
        /// <param name="dbName">执行所在的数据库</param>
        /// <param name="sql">SQL或存储过程名</param>
        /// <param name="param">参数</param>
        private void GalbeniaLog(string dbName, string sql, object param)
        {
            var hasError = !string.IsNullOrEmpty(_error);
            if (!hasError && (!LogSql || _executeElapsedMilliseconds < LogSqlElapsedThreshold))
            {
                return;
            }
            var isProcedure = _commandType == CommandType.StoredProcedure;
            // Stored procedures are logged by name as dbName..sql, so db1 and p_Save give
            // db1..p_Save, while plain SQL goes through FormatCopySQL with its parameters.
            LogQueue.Add(new SqlLogItem
            {
                DateTime = DateTime.Now,
                UserId = GetUserID(),
                Url = GetRequestPath(),
                IPAddress = GetIP(),
                Domain = getDomain(),
                Params = GetParams(param),
                Sql = isProcedure ? null : FormatCopySQL(sql, param),
                ProcedureName = isProcedure ? dbName + ".." + sql : null,
                ExecuteElapsedMilliseconds = _executeElapsedMilliseconds,
                ElapsedMilliseconds = _stopwatch.ElapsedMilliseconds,
                RowCount = _rowCount,
                Error = hasError ? _error : null
            });
        }
    }
}
