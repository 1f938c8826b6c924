/*
 * Declares the save and delete permission items for card point settings, with Save fixed at zero
 * and Delete following.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.VipModules.UI.VipCardPointSetting
{
    public enum VipCardPointSettingPowerItem
    {
        /// <summary>
        /// 保存
        /// </summary>
        [Power("保存")]
        Save=0,

         /// <summary>
        /// 删除
        /// </summary>
        [Power("删除")]
        Delete
    }
}
