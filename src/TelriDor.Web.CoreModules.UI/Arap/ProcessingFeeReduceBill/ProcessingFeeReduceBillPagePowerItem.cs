/*
 * Lists the eight permission points of the processing-fee decrease bill page, with the same
 * members, order and caption text as the increase set.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Arap.ProcessingFeeReduceBill
{
    /// <summary>
    /// 应付加工费减少单权限点
    /// </summary>
    public enum ProcessingFeeReduceBillPagePowerItem
    {
        /// <summary>
        /// SeePage is value 0, and Delete below it is 5.
        /// </summary>
        [Power("应付加工费增加单查看权限", false)]
        SeePage,

        [Power("应付加工费增加单录入", false)]
        SaveDraft,

        [Power("应付加工费增加单修改", false)]
        Modify,

        [Power("应付加工费增加单过账", false)]
        Pass,

        [Power("应付加工费增加单调阅", false)]
        Load,

        [Power("应付加工费增加单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        [Power("导出", false)]
        Export
    }
}
