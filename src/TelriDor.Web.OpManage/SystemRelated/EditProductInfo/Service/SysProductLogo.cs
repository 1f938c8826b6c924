namespace TelriDor.Web.OpManage.SystemRelated.EditProductInfo.Service
{
    /// <summary>
    /// 系统LOGO类型
    /// </summary>
    public enum SysProductLogo
    {
        /// <summary>
        /// 主界面LOGO
        /// </summary>
        MainLogo = 1,

        /// <summary>
        /// 登录界面LOGO
        /// </summary>
        LoginLogo = 2
    }
}
