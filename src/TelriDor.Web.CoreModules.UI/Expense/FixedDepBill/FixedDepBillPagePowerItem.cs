/*
 * Declares the fixed-depreciation bill page's three permission points, in the shared Save, Delete,
 * Print order.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Expense.FixedDepBill
{
    /// <summary>
    /// 固定折旧单权限
    /// </summary>
    public enum FixedDepBillPagePowerItem
    {
        [Power("保存", false)]
        Save,

        [Power("删除", false)]
        Delete,

        [Power("打印", false)]
        Print
    }
}
