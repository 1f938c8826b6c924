namespace JalviTec.DogClient
{
    /// <summary>
    /// 提供主配置信息的接口
    /// </summary>
    /// <remarks>
    /// 用于获取系统的主数据库连接字符串和公司信息
    /// </remarks>
    public interface IMasterConfiguration
    {
        /// <summary>
        /// 数据库连接字符串（账套库）
        /// </summary>
        /// <remarks>
        /// 指定业务账套的数据库连接字符串
        /// </remarks>
        string MasterConnectionString { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        /// <remarks>
        /// 用于标识请求的公司
        /// </remarks>
        long CompanyID { get; set; }

        /// <summary>
        /// 是否启用SAAS模式
        /// </summary>
        /// <remarks>
        /// 1 表示启用SAAS模式，0 表示不启用
        /// </remarks>
        int IsSaas { get; set; }
    }
}
