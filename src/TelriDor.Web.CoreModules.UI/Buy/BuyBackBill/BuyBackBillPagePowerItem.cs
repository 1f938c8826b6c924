/*
 * Declares the permission points of the purchase-return bill page: the nine-member posting set,
 * followed by Auditing.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyBackBill
{
    /// <summary>
    /// 采购退货单权限
    /// </summary>
    public enum BuyBackBillPagePowerItem
    {
        [Power("采购退货单查看权限", false)]
        SeePage,

        [Power("采购退货单录入", false)]
        SaveDraft,

        [Power("采购退货单修改", false)]
        Modify,

        [Power("采购退货单过账", false)]
        Pass,

        [Power("采购退货单调阅", false)]
        Load,

        [Power("采购退货单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导入", false)]
        Import,

        [Power("导出", false)]
        Export,
        /// <summary>
        /// Auditing comes after Export, so it is value 9 and earlier values stay as they are.
        /// </summary>
        [Power("审核", false)]
        Auditing
    }
}
