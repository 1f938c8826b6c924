namespace TelriDor.DbConnection
{
    /// <summary>
    /// 数据库工厂类
    /// </summary>
    public interface IDbContextFactory
    {
        /// <summary>
        /// 数据库字符串生成工厂
        /// </summary>
        IConnectionStringProvider ConnectionStringProvider { get; }

        /// <summary>
        /// 档案被替换的数
        /// </summary>
        /// <param name="replaceDBName"></param>
        /// <returns></returns>
        IDbContext CreateFileConn(string replaceDBName);

        /// <summary>
        /// 根据模块ID获取模块对应的库
        /// </summary>
        /// <param name="moduleID">1=公共服务 2=档案平台 3 报表分析 默认为1</param>
        /// <returns>返回数据库</returns>
        IDbContext CreateModuleConn(ModuleConnectionEntity moduleID);

        /// <summary>
        /// 获取当前登录用户数据库
        /// </summary>
        /// <returns>返回数据库</returns>
        IDbContext Create();

        /// <summary>
        /// 获取当前登录服务器数据库
        /// </summary>
        /// <returns>返回数据库</returns>
        IDbContext CreateMaster();

        /// <summary>
        /// 获取分析宝master库
        /// </summary>
        /// <returns>返回数据库</returns>
        IDbContext CreateFxMaster();

        /// <summary>
        /// 通过数据库连接字符串获取数据库
        /// </summary>
        /// <param name="connString">连接中字符串</param>
        /// <returns>返回数据库</returns>
        IDbContext CreateDbContext(string connString);

        /// <summary>
        /// 创建数据库
        /// </summary>
        /// <param name="entity">连接中间对象</param>
        /// <returns>返回数据库</returns>
        IDbContext CreateDbContext(ConnectionEntity entity);
    }
}
