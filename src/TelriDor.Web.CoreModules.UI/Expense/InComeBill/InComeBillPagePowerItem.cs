/*
 * Holds the nine permission points of the other-income bill page, in the nine-member order used by
 * the voucher and expense sets.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Expense.InComeBill
{
    /// <summary>
    /// 其他收入单权限点
    /// </summary>
    public enum InComeBillPagePowerItem
    {
        [Power("其他收入单查看权限", false)]
        SeePage,

        [Power("其他收入单录入", false)]
        SaveDraft,

        [Power("其他收入单修改", false)]
        Modify,

        /// <summary>
        /// Pass is value 3 here, as it is in each nine-member set in these files.
        /// </summary>
        [Power("其他收入单过账", false)]
        Pass,

        [Power("其他收入单调阅", false)]
        Load,

        [Power("其他收入单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导入", false)]
        Import,

        [Power("导出", false)]
        Export
    }
}
