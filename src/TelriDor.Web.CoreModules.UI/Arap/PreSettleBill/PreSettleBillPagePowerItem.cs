/*
 * Holds the nine permission points of the advance-receipt bill page, in the same member order as
 * the payment bill set.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Arap.PreSettleBill
{
    /// <summary>
    /// 预收款单权限点
    /// </summary>
    public enum PreSettleBillPagePowerItem
    {
        [Power("预收款单查看权限", false)]
        SeePage,

        [Power("预收款单录入", false)]
        SaveDraft,

        [Power("预收款单修改", false)]
        Modify,

        [Power("预收款单过账", false)]
        Pass,

        [Power("预收款单调阅", false)]
        Load,

        [Power("预收款单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        /// <summary>
        /// Import is value 7 and Export 8, counting implicitly from SeePage at 0.
        /// </summary>
        [Power("导入", false)]
        Import,

        [Power("导出", false)]
        Export
    }
}
