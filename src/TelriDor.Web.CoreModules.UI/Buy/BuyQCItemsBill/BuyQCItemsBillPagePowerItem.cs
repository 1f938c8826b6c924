/*
 * Holds the six permission points of the quality-check report page, with the same members and
 * values as the quality-check bill set.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyQCItemsBill
{
    /// <summary>
    /// 质检报告权限点
    /// </summary>
    public enum BuyQCItemsBillPagePowerItem
    {
        [Power("质检报告查看权限", false)]
        SeePage,

        [Power("质检报告录入", false)]
        SaveDraft,

        [Power("质检报告修改", false)]
        Modify,

        [Power("质检报告删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导出", false)]
        Export
    }
}
