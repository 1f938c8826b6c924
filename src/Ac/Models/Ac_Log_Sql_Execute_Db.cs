/*
 * Maps one executed SQL statement to a row. The row records who ran it, how long it took, the
 * file, method and first line it came from, and its text. CreateDate is set on insert and never
 * changed by an update.
 */
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// SQL执行日志（仅包含DML）
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Log_Sql_Execute")]
    public class Ac_Log_Sql_Execute_Db
    {
        /// <summary>
        /// Stamps the local time and empties the three strings, so a new row carries no nulls.
        /// Timer, FirstLine, CreatorId and Id stay at zero until set.
        /// </summary>
        public Ac_Log_Sql_Execute_Db()
        {
            CreateDate = DateTime.Now;
            FileName = string.Empty;
            MethodName = string.Empty;
            SqlStatement = string.Empty;
        }


        /// <summary>
        /// Not an identity, so Id must be assigned before saving. Two rows with the same Id break
        /// the key.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public virtual long Id { get; set; }

        /// <summary>
        /// 添加时间
        /// </summary>
        [SugarColumn(IsOnlyIgnoreUpdate = true)]
        public virtual DateTime CreateDate { get; set; }

        /// <summary>
        /// 操作用户
        /// </summary>
        public int CreatorId { get; set; }

        /// <summary>
        /// 耗时
        /// </summary>
        public double Timer { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 方法名称
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// 首行
        /// </summary>
        public int FirstLine { get; set; }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        public string SqlStatement { get; set; }
    }
}
