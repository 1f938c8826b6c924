namespace TelriDor.VelraLia.Dto.Output.System
{
    /// <summary>
    /// RefreshToken接口返回参数
    /// </summary>
    public class RefreshTokenBackModel
    {
        /// <summary>
        /// 快数据库服务器app保活Token，自动登录依赖它
        /// </summary>
        public string TokenKey { get; set; } = string.Empty;

        /// <summary>
        /// 快数据库服务器app保活登录登录人ID
        /// </summary>
        public string LoginKey { get; set; } = string.Empty;

        /// <summary>
        /// 登录注册标识（0=正常，1=注册，2=授权）
        /// </summary>
        public string LoginRegStatus { get; set; }

        /// <summary>
        /// 激活码
        /// </summary>
        public string RefreshCode { get; set; }

        /// <summary>
        /// 系统版本（eg:6.0.4525.31557）
        /// </summary>
        public string WLTVersion { get; set; }

        /// <summary>
        /// 系统发布日期（eg:2018-11-26 15:42:00）
        /// </summary>
        public string WLTDate { get; set; }
    }
}
