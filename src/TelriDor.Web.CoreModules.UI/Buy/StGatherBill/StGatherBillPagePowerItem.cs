/*
 * Defines the three permission points of the material-requisition bill page, using only the
 * generic save, delete and print captions.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.StGatherBill
{
    /// <summary>
    /// 领料单权限点
    /// </summary>
    public enum StGatherBillPagePowerItem
    {
        [Power("保存", false)]
        Save,

        [Power("删除", false)]
        Delete,

        [Power("打印", false)]
        Print
    }
}
