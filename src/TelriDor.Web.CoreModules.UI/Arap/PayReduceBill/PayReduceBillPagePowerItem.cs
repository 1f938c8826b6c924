/*
 * Declares the permission points of the payable-decrease bill page, in the same order as the
 * payable-increase set but with Import added before Export.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Arap.PayReduceBill
{
    /// <summary>
    /// 应付款减少单权限点
    /// </summary>
    public enum PayReduceBillPagePowerItem
    {
        [Power("应付款减少单查看权限", false)]
        SeePage,

        [Power("应付款减少单录入", false)]
        SaveDraft,

        [Power("应付款减少单修改", false)]
        Modify,

        [Power("应付款减少单过账", false)]
        Pass,

        [Power("应付款减少单调阅", false)]
        Load,

        [Power("应付款减少单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        /// <summary>
        /// Import takes value 7, which moves Export to 8 in this enum.
        /// </summary>
        [Power("导入", false)]
        Import,

        [Power("导出", false)]
        Export
    }
}
