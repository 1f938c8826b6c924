using System.Web;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations
{
    /// <summary>
    /// 当前配置来源 0配置 1预制条码
    /// </summary>
    public enum FromType
    {
        /// <summary>
        /// Unknown is -1, so it never collides with the stored values 0 and 1.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// 配置
        /// </summary>
        UserConfig = 0,
        /// <summary>
        /// 预制条码
        /// </summary>
        SysData = 1
    }
}
