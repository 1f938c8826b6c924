namespace TelriDor.Web.Models
{
    /// <summary>
    /// None is 0 and is the default.
    /// </summary>
    public enum LoginMode
    {
        /// <summary>
        /// 闲置中
        /// </summary>
        None = 0,

        /// <summary>
        /// 传统匹配登录（只能输入前台配置的名称）
        /// </summary>
        MatchAccount = 1,

        /// <summary>
        /// The SaaS login (ChangeUser.SaasUserLogin)
        /// </summary>
        // numbers not shown by the project
        GRASP = 2
    }
}
