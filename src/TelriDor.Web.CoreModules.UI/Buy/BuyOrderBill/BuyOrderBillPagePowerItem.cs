/*
 * Defines the permission points of the purchase-order page, which has no Pass, Load or Import and
 * ends with a Stop member.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyOrderBill
{
    /// <summary>
    /// 采购订单权限点
    /// </summary>
    public enum BuyOrderBillPagePowerItem
    {
        [Power("采购订单查看权限", false)]
        SeePage,

        [Power("采购订单录入", false)]
        SaveDraft,

        [Power("采购订单修改", false)]
        Modify,

        [Power("采购订单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导出", false)]
        Export,

        /// <summary>
        /// Stop is value 6, after Export at 5.
        /// </summary>
        [Power("采购订单中止", false)]
        Stop
    }
}
