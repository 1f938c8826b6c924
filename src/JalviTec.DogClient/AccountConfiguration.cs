namespace JalviTec.DogClient
{

    /// <summary>
    /// IsSaas == 999 with CompanyID &gt; 0 makes AppIDentity.UUID read the identifier from the
    /// master database instead of the machine.
    /// </summary>
    public class AccountConfiguration : IAccountConfiguration, IMasterConfiguration
    {
        public string? MasterConnectionString { get; set; }

        public string? AccountConnectionString { get; set; }

        /// <summary>
        /// 访问狗数据使用的企业ID
        /// </summary>
        public long CompanyID { get; set; }

        /// <summary>
        ///  访问狗数据使用的对象
        /// </summary>
        public object? Data { get; set; }

        /// <summary>
        /// 是否是saas版  999 是 其他否
        /// </summary>
        public int IsSaas { get; set; }
        /// <summary>
        /// 区分产品
        /// </summary>
        public string? ProductTag { get; set; }

        /// <summary>
        /// 当前程序集版本
        /// </summary>
        public string? Version { get; set; }

        /// <summary>
        /// 当前程序集发布时间
        /// </summary>
        public string? ReleaseDate { get; set; }
    }
}
