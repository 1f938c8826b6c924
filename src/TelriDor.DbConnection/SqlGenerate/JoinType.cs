namespace TelriDor.DbConnection.SqlGenerate
{
    /// <summary>
    /// sql语句tables部分连接类型
    /// </summary>
    public enum JoinType
    {
        /// <summary>
        /// 全连接
        /// </summary>
        FullOutJoin,

        /// <summary>
        /// 内连接
        /// </summary>
        InnerJoin,

        /// <summary>
        /// 左连接
        /// </summary>
        LeftJoin,

        /// <summary>
        /// 右连接
        /// </summary>
        RightJoin,

        /// <summary>
        /// 交叉连接
        /// </summary>
        CrossJoin
    }
}
