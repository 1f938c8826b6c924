/*
 * Lists the nine permission points of the expense bill page; each bill-specific caption starts
 * with the same prefix text as the summary.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Expense.ExpenseBill
{
    /// <summary>
    /// 费用单查权限点
    /// </summary>
    public enum ExpenseBillPagePowerItem
    {
        [Power("费用单查查看权限", false)]
        SeePage,

        [Power("费用单查录入", false)]
        SaveDraft,

        [Power("费用单查修改", false)]
        Modify,

        [Power("费用单查过账", false)]
        Pass,

        [Power("费用单查调阅", false)]
        Load,

        [Power("费用单查删除", false)]
        Delete,

        /// <summary>
        /// Print, Import and Export use generic captions without that prefix.
        /// </summary>
        [Power("打印", false)]
        Print,

        [Power("导入", false)]
        Import,

        [Power("导出", false)]
        Export
    }
}
