namespace TelriDor
{
    /// <summary>
    /// 数据名称
    /// </summary>
    public interface IDBIdentifier
    {
        /// <summary>
        /// 数据库标识(连接字符串配置项名称connectionString name="")
        /// </summary>
        string DBName { get; }
    }
}
