using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Sale.SaleOrderBill
{
    /// <summary>
    /// 销售订单权限项
    /// </summary>

    public enum SaleOrderBillPagePowerItem
    {
        /// <summary>
        /// 查看权限
        /// </summary>
        [Power("销售订单查看权限")]
        SeePage,

        /// <summary>
        /// 录入
        /// </summary>
        [Power("销售订单录入")]
        SaveDraft,

        /// <summary>
        /// 修改
        /// </summary>
        [Power("销售订单修改")]
        Modify,

        /// <summary>
        /// 删除
        /// </summary>
        [Power("销售订单删除")]
        Delete,

        /// <summary>
        /// 打印
        /// </summary>
        [Power("打印")]
        Print,
        /// <summary>
        /// 导入
        /// </summary>
        [Power("导入")]
        Import,
        /// <summary>
        /// 导出
        /// </summary>
        [Power("导出")]
        Export,
        /// <summary>
        /// 中止
        /// </summary>
        [Power("销售订单中止")]
        Stop,
    }
}
