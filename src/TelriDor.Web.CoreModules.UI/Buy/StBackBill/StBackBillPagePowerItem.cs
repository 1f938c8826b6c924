/*
 * Lists three permission points of the material-return bill page, whose captions do not carry the
 * bill name.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.StBackBill
{
    /// <summary>
    /// 退料单权限点
    /// </summary>
    public enum StBackBillPagePowerItem
    {
        [Power("保存", false)]
        Save,

        [Power("删除", false)]
        Delete,

        [Power("打印", false)]
        Print
    }
}
