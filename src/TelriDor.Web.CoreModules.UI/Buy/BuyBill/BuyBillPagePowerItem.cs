/*
 * Lists the ten permission points of the purchase-receipt bill page, in the same order as the
 * purchase-return set and ending with Auditing.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyBill
{
    /// <summary>
    /// 采购入库单权限点
    /// </summary>
    public enum BuyBillPagePowerItem
    {
        [Power("采购入库单查看权限", false)]
        SeePage,

        [Power("采购入库单录入", false)]
        SaveDraft,

        [Power("采购入库单修改", false)]
        Modify,

        [Power("采购入库单过账", false)]
        Pass,

        [Power("采购入库单调阅", false)]
        Load,

        [Power("采购入库单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导入", false)]
        Import,

        [Power("导出", false)]
        Export,

        /// <summary>
        /// Auditing is value 9, after Export at 8.
        /// </summary>
        [Power("审核", false)]
        Auditing
    }
}
