/*
 * Declares the six permission points of the purchase inspection-request bill page, a plain set
 * without posting, loading or import members.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyPQSendBill
{
    /// <summary>
    /// 采购送检单权限点
    /// </summary>
    public enum BuyPQSendBillPagePowerItem
    {
        [Power("采购送检单查看权限", false)]
        SeePage,

        [Power("采购送检单录入", false)]
        SaveDraft,

        [Power("采购送检单修改", false)]
        Modify,

        [Power("采购送检单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导出", false)]
        Export
    }
}
