namespace TelriDor.DbConnection.SqlGenerate
{
    /// <summary>
    /// 索引表
    /// </summary>
    public class IndexTable
    {
        /// <summary>
        /// 表名
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 对应的表别名
        /// </summary>
        public string ByName { get; set; }
    }
}
