/*
 * Defines the nine permission points of the cash expense bill page, each carrying its Chinese
 * caption and false through the Power attribute.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Expense.CashExpenseBill
{
    /// <summary>
    /// 现金费用单权限点
    /// </summary>
    public enum CashExpenseBillPagePowerItem
    {
        [Power("现金费用单查看权限", false)]
        SeePage,

        [Power("现金费用单录入", false)]
        SaveDraft,

        [Power("现金费用单修改", false)]
        Modify,

        [Power("现金费用单过账", false)]
        Pass,

        [Power("现金费用单调阅", false)]
        Load,

        [Power("现金费用单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        /// <summary>
        /// Import is value 7; removing it would renumber Export from 8 to 7.
        /// </summary>
        [Power("导入", false)]
        Import,

        [Power("导出", false)]
        Export
    }
}
