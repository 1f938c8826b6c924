/*
 * Holds the three permission points of the incurred-amount bill page, with the generic save,
 * delete and print captions.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Expense.ExpenseHappenBill
{
    /// <summary>
    /// 发生额单权限
    /// </summary>
    public enum ExpenseHappenBillPagePowerItem
    {
        [Power("保存", false)]
        Save,

        [Power("删除", false)]
        Delete,

        [Power("打印", false)]
        Print
    }
}
