/*
 * Lists the six permission points of the purchase quality-check bill page, laid out like the
 * inspection-request set, so Export is 5.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyQCBill
{
    /// <summary>
    /// 采购质检单权限点
    /// </summary>
    public enum BuyQCBillPagePowerItem
    {
        [Power("采购质检单查看权限", false)]
        SeePage,

        [Power("采购质检单录入", false)]
        SaveDraft,

        [Power("采购质检单修改", false)]
        Modify,

        [Power("采购质检单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导出", false)]
        Export
    }
}
