using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// SQL执行日志（仅包含DML）
    /// </summary>
    [Serializable]
    public class Ac_Log_Sql_Execute_Dto : BasicsDb
    {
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

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime CreateDateEnd { get; set; }
    }
}
