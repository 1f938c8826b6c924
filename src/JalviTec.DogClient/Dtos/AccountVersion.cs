namespace JalviTec.DogClient.Dtos
{
    /// <summary>
    /// 账套版本
    /// </summary>
    internal class AccountVersion
    {
        /// <summary>
        /// 版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 产品标识
        /// </summary>
        public string ProductTag { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public string ReleaseDate { get; set; }
    }
}
