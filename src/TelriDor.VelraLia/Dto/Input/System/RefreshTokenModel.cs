namespace TelriDor.VelraLia.Dto.Input.System
{
    /// <summary>
    /// 刷新Token输入参数体
    /// </summary>
    public class RefreshTokenModel:PubReqDataModel
    {
        /// <summary>
        /// 令牌
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 程序版本
        /// </summary>
        public string AppVersion { get; set; }

        /// <summary>
        /// 是否挤下线
        /// </summary>
        public string DisplaceLogin { get; set; }
    }
}
