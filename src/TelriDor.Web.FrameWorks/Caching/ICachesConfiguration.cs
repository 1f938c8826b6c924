namespace TelriDor.Web.FrameWorks.Caching
{
    /// <summary>
    /// 缓存取数的配置: 当前帐套库、主库、用户及日志(由程序实现, 如 CachesProviderConfiguration)
    /// </summary>
    public interface ICachesConfiguration
    {
        global::TelriDor.ILogger Logger { get; }

        /// <summary>
        /// 当前会话的帐套数据库名
        /// </summary>
        string GetDBName();

        /// <summary>
        /// 主库(FxMaster)数据库名
        /// </summary>
        string GetFxMasterDBName();

        /// <summary>
        /// 当前用户ID
        /// </summary>
        int userID();
    }
}
