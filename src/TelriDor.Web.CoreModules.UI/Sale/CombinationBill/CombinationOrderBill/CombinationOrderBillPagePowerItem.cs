using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Sale.CombinationBill.CombinationOrderBill
{
    /// <summary>
    /// 组合品销售订单权限项
    /// </summary>

    public enum CombinationOrderBillPagePowerItem
    {
        /// <summary>
        /// 查看权限
        /// </summary>
        [Power("组合品销售订单查看权限")]
        SeePage,

        /// <summary>
        /// 录入
        /// </summary>
        [Power("组合品销售订单录入")]
        SaveDraft,

        /// <summary>
        /// 删除
        /// </summary>
        [Power("组合品销售订单删除")]
        Delete,

        /// <summary>
        /// 打印
        /// </summary>
        [Power("打印")]
        Print,
        /// <summary>
        /// 导出
        /// </summary>
        [Power("导出")]
        Export,

        [Power("组合品销售订单中止")]
        Stop,
    }
}
