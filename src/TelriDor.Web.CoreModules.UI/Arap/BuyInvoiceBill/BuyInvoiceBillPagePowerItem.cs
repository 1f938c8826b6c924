/*
 * Power items of the purchase-invoice page, each labelled by its Power attribute.
 * BuyInvoiceBillLimitValidator maps every item except Import to a check. Unlike the other bill
 * enums, this one has no Pass or Load items.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Arap.BuyInvoiceBill
{
    public enum BuyInvoiceBillPagePowerItem
    {
        /// <summary>
        /// 查看权限
        /// </summary>
        [Power("采购发票查看权限")]
        SeePage,
        /// <summary>
        /// 录入
        /// </summary>
        [Power("采购发票录入")]
        SaveDraft,
        /// <summary>
        /// 修改
        /// </summary>
        [Power("采购发票修改")]
        Modify,
        /// <summary>
        /// 删除
        /// </summary>
        [Power("采购发票删除")]
        Delete,
        /// <summary>
        /// Print, Import and Export carry generic labels without the bill name.
        /// </summary>
        [Power("打印")]
        Print,
        [Power("导入")]
        Import,
        [Power("导出")]
        Export

    }
}
