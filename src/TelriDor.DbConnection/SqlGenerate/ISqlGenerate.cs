namespace TelriDor.DbConnection.SqlGenerate
{
    /// <summary>
    /// 查询sql构造器
    /// </summary>
    public interface ISqlGenerate
    {
        /// <summary>
        /// 构建sql语句
        /// </summary>
        /// <returns>返回sql</returns>
        string Builder();
    }
}
