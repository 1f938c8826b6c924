/*
 * Formats each SQL log entry into one text block and sends it either to the LogTools info or error
 * log, or to a timestamped text file.
 */
using System;

namespace Ac.Core.Db
{
    /// <summary>
    /// SQL日志写入程序日志(LogTools)；ToTxt 的写入单独的 SqlLog 文本文件
    /// </summary>
    public class DbSqlLogProvider : ISqlLogProvider
    {
        public void WriteExecuted(SqlLogDb log)
        {
            LogTools.Info(Format(log));
        }

        public void WriteExecutedToTxt(SqlLogDb log)
        {
            // The millisecond timestamp prefix is added only in the text-file forms. The first
            // argument keeps executed statements apart from errors.
            LogTools.WriteFile("SqlLog", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {Format(log)}");
        }

        public void WriteError(SqlLogDb log)
        {
            LogTools.Error(Format(log));
        }

        public void WriteErrorToTxt(SqlLogDb log)
        {
            LogTools.WriteFile("SqlError", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {Format(log)}");
        }

        private static string Format(SqlLogDb log)
        {
            // The error part is added only when ErrorMessage is non-empty, so executed-statement
            // entries end with the timing.
            var error = string.IsNullOrEmpty(log.ErrorMessage) ? string.Empty : $" 错误：{log.ErrorMessage}";
            // For example, tenant 5, user 3 and Timer 12.5 give a first line starting "账套5 用户3"
            // and ending "12.5ms". The SQL follows on its own line.
            return $"账套{log.TenantId} 用户{log.CreatorId} {log.FileName}:{log.FirstLine} {log.MethodName} {log.Timer}ms{error}{Environment.NewLine}{log.SqlStatement}";
        }
    }
}
