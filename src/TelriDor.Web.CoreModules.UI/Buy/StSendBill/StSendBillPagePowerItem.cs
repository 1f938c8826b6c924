/*
 * Declares the delivery bill page's three permission points, shaped like the other three-member
 * sets.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.StSendBill
{
    /// <summary>
    /// 发货单权限点
    /// </summary>
    public enum StSendBillPagePowerItem
    {
        [Power("保存", false)]
        Save,

        [Power("删除", false)]
        Delete,

        [Power("打印", false)]
        Print
    }
}
