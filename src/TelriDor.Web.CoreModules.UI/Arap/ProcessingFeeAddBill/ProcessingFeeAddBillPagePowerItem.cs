/*
 * Declares the eight permission points of the processing-fee increase bill page; with no Import
 * member, Export takes value 7.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Arap.ProcessingFeeAddBill
{
    /// <summary>
    /// 应付加工费增加单权限点
    /// </summary>
    public enum ProcessingFeeAddBillPagePowerItem
    {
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

        /// <summary>
        /// Print and Export use the generic captions that appear in the other enums here.
        /// </summary>
        [Power("打印", false)]
        Print,

        [Power("导出", false)]
        Export
    }
}
