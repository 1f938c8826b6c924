namespace JalviTec.DogClient.Dtos
{
    /// <summary>
    /// 账套管理业务
    /// </summary>
    public class SysConfigDto
    {
        /// <summary>
        /// 启用SAAS模式时，SysConfig会存在委托单位相关配置，通过配置Code=IsSaas对应的值来判断.0默认不启用，1启用，它位于账套库中
        /// </summary>
        public string IsSaas { get; set; }

        /// <summary>
        /// 检查是否为试用模式
        /// </summary>
        public string TryOutMode { get; set; }

        /// <summary>
        /// 获取产品标识 ProductTag
        /// </summary>
        public string ProductType { get; set; }
    }
}
