/*
 * Defines the nine permission points of the money-transfer bill page, tagged like the other sets
 * with a caption and false.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Expense.MoneyChangeBill
{
    /// <summary>
    /// 转款单权限点
    /// </summary>
    public enum MoneyChangeBillPagePowerItem
    {
        [Power("转款单查看权限", false)]
        SeePage,

        [Power("转款单录入", false)]
        SaveDraft,

        [Power("转款单修改", false)]
        Modify,

        [Power("转款单过账", false)]
        Pass,

        [Power("转款单调阅", false)]
        Load,

        [Power("转款单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        /// <summary>
        /// Import is 7 and Export 8, the same as in the income bill set.
        /// </summary>
        [Power("导入", false)]
        Import,

        [Power("导出", false)]
        Export
    }
}
