/*
 * Lists the fixed-sale bill page's three permission points; adding a member after Print keeps
 * values 0 to 2 unchanged.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Expense.FixedSaleBill
{
    /// <summary>
    /// 固定销售单权限点
    /// </summary>
    public enum FixedSaleBillPagePowerItem
    {
        [Power("保存", false)]
        Save,

        [Power("删除", false)]
        Delete,

        [Power("打印", false)]
        Print
    }
}
