namespace TelriDor.VelraLia.Dto.Input.System
{
    /// <summary>
    /// 用户登录输入参数体
    /// </summary>
    public class UserLoginModel : PubReqDataModel
    {
        /// <summary>
        /// 公司名称（公司代码）
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// 程序版本
        /// </summary>
        public string AppVersion { get; set; }
        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string PassWord { get; set; }
        /// <summary>
        /// 登录方式，UserLogin:用户登录 TokenLogin:临时密码登录
        /// </summary>
        public string LoginMode { get; set; } = "UserLogin";
    }
}
