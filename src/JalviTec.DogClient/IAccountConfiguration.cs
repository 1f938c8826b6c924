namespace JalviTec.DogClient
{
    /// <summary>
    /// 提供账户配置信息的接口
    /// </summary>
    /// <remarks>
    /// 用于获取账套相关的配置信息，包括产品标识、版本和发布日期等
    /// </remarks>
    public interface IAccountConfiguration : IMasterConfiguration
    {


        /// <summary>
        /// 业务账套的数据库连接字符串
        /// </summary>
        /// <remarks>
        /// 用于访问特定账套的业务数据
        /// </remarks>
        string AccountConnectionString { get; set; }

        /// <summary>
        /// 账套相关数据
        /// </summary>
        /// <remarks>
        /// 用于存储账套特定的额外数据
        /// </remarks>
        object Data { get; set; }

        /// <summary>
        /// 产品标识，用于区分不同版本的产品
        /// </summary>
        string ProductTag { get; set; }

        /// <summary>
        /// 产品版本号
        /// </summary>
        /// <remarks>
        /// 如 "7.0.0", "8.0.0" 等
        /// </remarks>
        string Version { get; set; }

        /// <summary>
        /// 产品发布日期
        /// </summary>
        /// <remarks>
        /// 格式如 "20200101"，用于判断产品的发布时间
        /// </remarks>
        string ReleaseDate { get; set; }
    }
}
