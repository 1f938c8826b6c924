/*
 * Declares the three permission points of the other-allocation bill page, valued as Save 0, Delete
 * 1 and Print 2.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Expense.ExpenseAllocateBill
{
    /// <summary>
    /// 其他分摊单权限
    /// </summary>
    public enum ExpenseAllocateBillPagePowerItem
    {
        [Power("保存", false)]
        Save,

        [Power("删除", false)]
        Delete,

        [Power("打印", false)]
        Print
    }
}
