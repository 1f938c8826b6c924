/*
 * Defines the six permission points of the purchase rejection bill page; Delete is 3 and Export 5,
 * matching the other quality-check sets.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyQCRejectBill
{
    /// <summary>
    /// 采购拒收单权限点
    /// </summary>
    public enum BuyQCRejectBillPagePowerItem
    {
        [Power("采购拒收单查看权限", false)]
        SeePage,

        [Power("采购拒收单录入", false)]
        SaveDraft,

        [Power("采购拒收单修改", false)]
        Modify,

        [Power("采购拒收单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导出", false)]
        Export
    }
}
