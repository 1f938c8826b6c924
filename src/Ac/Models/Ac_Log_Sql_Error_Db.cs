/*
 * Maps SQL error log rows. CreateDate is set on insert and skipped on update.
 */
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// SQL执行错误日志（包含DML与DDL）
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Log_Sql_Error")]
    public class Ac_Log_Sql_Error_Db
    {
        /// <summary>
        /// Starts the text fields as empty rather than null and stamps CreateDate with local time,
        /// so a row saved without further setup still has no null text. Id and CreatorId stay zero.
        /// </summary>
        public Ac_Log_Sql_Error_Db()
        {
            Message = string.Empty;
            SqlStatement = string.Empty;
            CreateDate = DateTime.Now;
        }

        /// <summary>
        /// Not an identity, so the caller must set Id before inserting.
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
        /// 错误描述
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 错误SQL语句
        /// </summary>
        public string SqlStatement { get; set; }
    }
}
