namespace TelriDor.DbConnection
{
    /// <summary>
    /// Holds connections keyed by company and account; AddConnection returns the key used for that
    /// entry.
    /// </summary>
    public interface IConnectionGroup
    {
        /// <summary>
        /// 连接
        /// </summary>
        /// <param name="connection">连接</param>
        /// <returns>返回连接键</returns>
        string AddConnection(ConnectionConfig connection);

        /// <summary>
        /// 删除连接
        /// </summary>
        /// <param name="companyID">公司ID</param>
        /// <param name="accountID">账套ID</param>
        /// <returns>true 如果移除成功</returns>
        bool RemoveConnection(long companyID, long accountID);

        /// <summary>
        /// 获取链接
        /// </summary>
        /// <param name="companyID">公司ID</param>
        /// <param name="accountID">账套ID</param>
        /// <returns>返回获取的连接 ，如果为空获取默认连接字符串</returns>
        string GetConnection(long companyID, long accountID,System.Func<long, long, ConnectionEntity> fun = null);

        /// <summary>
        /// 清空连接
        /// </summary>
        void Clear();
    }
}
