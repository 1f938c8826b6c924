/*
 * Lists the nine permission points of the payment bill page, each carrying a Power attribute with
 * its caption and false.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Arap.PaymentBill
{
    /// <summary>
    /// 付款单权限点
    /// </summary>
    public enum PaymentBillPagePowerItem
    {
        [Power("付款单查看权限", false)]
        SeePage,

        [Power("付款单录入", false)]
        SaveDraft,

        [Power("付款单修改", false)]
        Modify,

        [Power("付款单过账", false)]
        Pass,

        [Power("付款单调阅", false)]
        Load,

        [Power("付款单删除", false)]
        Delete,

        /// <summary>
        /// The Print, Import and Export captions carry no bill name, unlike the six members above
        /// them.
        /// </summary>
        [Power("打印", false)]
        Print,

        [Power("导入", false)]
        Import,

        [Power("导出", false)]
        Export
    }
}
