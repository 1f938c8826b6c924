using System.Collections.Generic;

namespace Tallenex.Model.Asset
{
    /// <summary>
    /// 资产信息修改时，使用对象
    /// </summary>
    public class Ac_Bas_Asset_Edit_Dto : Ac_Bas_Asset_Index_Dto
    {
        /// <summary>
        /// 状态 ，修改时作为传输对象来使用，不作为资产状态
        /// </summary>
        /// <value>The state.</value>
        public int ModifyState { get; set; } = 100;

        /// <summary>
        /// 设备列表
        /// </summary>
        public List<Ac_Bas_Asset_Device_Dto> ListDevice { get; set; }
    }
}
