/*
 * Declares the six permission points of the purchase requisition bill page, with each caption
 * prefixed by the bill name except Print and Export.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyRequestBill
{
    /// <summary>
    /// 请购单权限点
    /// </summary>
    public enum BuyRequestBillPagePowerItem
    {
        [Power("请购单查看权限", false)]
        SeePage,

        [Power("请购单录入", false)]
        SaveDraft,

        [Power("请购单修改", false)]
        Modify,

        [Power("请购单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导出", false)]
        Export
    }
}
