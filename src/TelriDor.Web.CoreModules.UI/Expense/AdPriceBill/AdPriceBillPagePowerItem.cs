/*
 * Holds the nine permission points of the cost price-adjustment bill page, a fuller set than the
 * three-member price-adjustment enum under Buy.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Expense.AdPriceBill
{
    /// <summary>
    /// 成本调价单权限点
    /// </summary>
    public enum AdPriceBillPagePowerItem
    {
        [Power("成本调价单查看权限", false)]
        SeePage,

        [Power("成本调价单录入", false)]
        SaveDraft,

        [Power("成本调价单修改", false)]
        Modify,

        [Power("成本调价单过账", false)]
        Pass,

        [Power("成本调价单调阅", false)]
        Load,

        [Power("成本调价单删除", false)]
        Delete,

        /// <summary>
        /// Print is 6, Import 7 and Export 8.
        /// </summary>
        [Power("打印", false)]
        Print,

        [Power("导入", false)]
        Import,

        [Power("导出", false)]
        Export
    }
}
