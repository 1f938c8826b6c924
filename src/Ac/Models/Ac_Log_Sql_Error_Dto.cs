using System;

namespace Models
{
    /// <summary>
    /// SQL执行错误日志（包含DML与DDL）
    /// </summary>
    [Serializable]
    public class Ac_Log_Sql_Error_Dto : BaseDb
    {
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
