/*
 * Holds one SQL log entry, filled by the caller and read by DbSqlLogProvider's Format.
 */
using System;

namespace Ac.Core.Db
{
    /// <summary>
    /// 一条SQL日志：执行的语句、耗时、调用位置，或出错信息
    /// </summary>
    public class SqlLogDb
    {
        /// <summary>
        /// Not included in the formatted text.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// 账套(租户)ID
        /// </summary>
        public long TenantId { get; set; }
        /// <summary>
        /// 执行人
        /// </summary>
        public int CreatorId { get; set; }
        /// <summary>
        /// 执行耗时(毫秒)
        /// </summary>
        public double Timer { get; set; }
        /// <summary>
        /// Written on its own line after the header line.
        /// </summary>
        public string SqlStatement { get; set; }
        /// <summary>
        /// FileName, FirstLine and MethodName together form the "file:line method" part of the
        /// header.
        /// </summary>
        public string FileName { get; set; }
        public int FirstLine { get; set; }
        public string MethodName { get; set; }
        /// <summary>
        /// Empty or null marks a successful statement.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
