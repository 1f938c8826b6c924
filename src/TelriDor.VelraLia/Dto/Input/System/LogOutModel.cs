namespace TelriDor.VelraLia.Dto.Input.System
{
    /// <summary>
    /// 用户登出输入参数体
    /// </summary>
    public class LogOutModel : PubReqDataModel
    {
        /// <summary>
        /// 令牌
        /// </summary>
        public string Token { get; set; }
    }
}
