using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Sale.SaleBackBill
{
    /// <summary>
    /// 销售退货单权限项
    /// </summary>

    public enum SaleBackBillPagePowerItem
    {
        /// <summary>
        /// 查看权限
        /// </summary>
        [Power("销售退货单查看权限")]
        SeePage,

        /// <summary>
        /// 录入
        /// </summary>
        [Power("销售退货单录入")]
        SaveDraft,

        /// <summary>
        /// 修改
        /// </summary>
        [Power("销售退货单修改")]
        Modify,

        /// <summary>
        /// 过账
        /// </summary>
        [Power("销售退货单过账")]
        Pass,

        /// <summary>
        /// 查询
        /// </summary>
        [Power("销售退货单调阅")]
        Load,

        /// <summary>
        /// 删除
        /// </summary>
        [Power("销售退货单删除")]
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
    }
}
