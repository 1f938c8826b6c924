namespace TelriDor.DbConnection
{
    /// <summary>
    /// 链接工厂
    /// </summary>
	public interface IConnectionStringProvider
	{
        /// <summary>
        /// 获取用户库字符串
        /// </summary>
        /// <returns>返回字符串</returns>
        string GetSessionConnectionString();

        /// <summary>
        ///  获取服务器数据库字符串
        /// </summary>
        /// <param name="replaceDBName">模板档案库</param>
        /// <returns>返回字符串</returns>
        string GetProfileConnectionString(string replaceDBName);

        /// <summary>
        /// 获取mater库字符串
        /// </summary>
        /// <returns></returns>
        string GetWebConnectionString();

        /// <summary>
        /// 获取模块数据库连接字符串
        /// </summary>
        /// <param name="modules">模块ID</param>
        /// <returns>返回连接字符串</returns>
        string GetModuleConnection(ModuleConnectionEntity modules);
	}
}
