using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Sale.PromoRuleBill
{
    /// <summary>
    /// 促销单权限项
    /// </summary>

    public enum PromoRuleBillPagePowerItem
    {
        /// <summary>
        /// 保存
        /// </summary>
        [Power("保存")]
        Save,
        /// <summary>
        /// 删除
        /// </summary>
        [Power("删除")]
        Delete,
        /// <summary>
        /// 打印
        /// </summary>
        [Power("打印")]
        Print
    }
}
