/*
 * Defines the fixed-purchase bill page's three permission points, numbered implicitly from Save at
 * 0 to Print at 2.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Expense.FixedBuyBill
{
    /// <summary>
    /// 固定购置单权限
    /// </summary>
    public enum FixedBuyBillPagePowerItem
    {
        [Power("保存", false)]
        Save,

        [Power("删除", false)]
        Delete,

        [Power("打印", false)]
        Print
    }
}
