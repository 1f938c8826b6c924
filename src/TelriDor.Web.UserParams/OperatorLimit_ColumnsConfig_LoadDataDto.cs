/*
 * Request input for loading column settings; OperatorLimit_ColumnsConfig.LoadData reads only
 * ConfigModuleID from it.
 */
using TelriDor.Web.Core.UserParam;

namespace TelriDor.Web.UserParams
{
    /// <summary>
    ///运维系统设置请求参数集传输对象类.
    /// </summary>
    public class OperatorLimit_ColumnsConfig_LoadDataDto
    {
        public string ConfigModuleID { get; set; }
        public PagePartType PartType { get; set; }

        public int EID { get; set; }
    }
}
