/*
 * Holds the three permission points of the price-adjustment bill page, valued implicitly as Save
 * 0, Delete 1 and Print 2.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.StChangePriceBill
{
    /// <summary>
    /// 调价单权限点
    /// </summary>
    public enum StChangePriceBillPagePowerItem
    {
        [Power("保存", false)]
        Save,

        [Power("删除", false)]
        Delete,

        [Power("打印", false)]
        Print
    }
}
