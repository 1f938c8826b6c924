using TelriDor.Web.Core.UserParam;

namespace TelriDor.Web.UserParams
{
    /// <summary>
    ///运维系统设置请求参数集传输对象类.
    /// </summary>
    public class UserColumnsConfig_LoadDataDto
    {
        /// <summary>
        /// 模块ID
        /// </summary>
        public string ConfigModuleID { get; set; }
    }
}
