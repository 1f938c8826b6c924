namespace TelriDor.DbConnection.SqlGenerate
{
    /// <summary>
    /// 临时表的Join信息类
    /// </summary>
    public class AttachJoinSqlModel
    {
        /// <summary>
        /// 查询列
        /// </summary>
        public string Columns { get; set; }

        /// <summary>
        /// 表名
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 表别名
        /// </summary>
        public string ByName { get; set; }

        /// <summary>
        /// 连接类型
        /// </summary>
        public JoinType Join { get; set; }

        /// <summary>
        /// 连接条件
        /// </summary>
        public string On { get; set; }
    }
}
