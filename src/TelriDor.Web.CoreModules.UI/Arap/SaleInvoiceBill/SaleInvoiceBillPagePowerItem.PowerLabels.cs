/*
 * Holds the permission points of the sales-invoice page; it has no Pass or Load member, so Delete
 * is 3 and Export 6.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Arap.SaleInvoiceBill
{
    /// <summary>
    /// 销售发票权限点
    /// </summary>
    public enum SaleInvoiceBillPagePowerItem
    {
        [Power("销售发票查看权限", false)]
        SeePage,

        [Power("销售发票录入", false)]
        SaveDraft,

        [Power("销售发票修改", false)]
        Modify,

        [Power("销售发票删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导入", false)]
        Import,

        [Power("导出", false)]
        Export
    }
}
