/*
 * Defines the permission points of the advance-payment bill page, using the same nine-member order
 * as the advance-receipt set.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Arap.PreSettlePayBill
{
    /// <summary>
    /// 预付款单权限点
    /// </summary>
    public enum PreSettlePayBillPagePowerItem
    {
        [Power("预付款单查看权限", false)]
        SeePage,

        [Power("预付款单录入", false)]
        SaveDraft,

        [Power("预付款单修改", false)]
        Modify,

        [Power("预付款单过账", false)]
        Pass,

        [Power("预付款单调阅", false)]
        Load,

        [Power("预付款单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导入", false)]
        Import,

        /// <summary>
        /// Export is the last member, so appending a new one leaves every existing numeric value
        /// unchanged.
        /// </summary>
        [Power("导出", false)]
        Export
    }
}
