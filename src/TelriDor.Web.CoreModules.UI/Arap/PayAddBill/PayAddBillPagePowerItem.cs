/*
 * Defines the permission points of the payable-increase bill page, each tagged with a Power
 * attribute holding a Chinese caption and false.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Arap.PayAddBill
{
    /// <summary>
    /// 应付款增加单权限点
    /// </summary>
    public enum PayAddBillPagePowerItem
    {
        [Power("应付款增加单查看权限", false)]
        SeePage,

        [Power("应付款增加单录入", false)]
        SaveDraft,

        [Power("应付款增加单修改", false)]
        Modify,

        [Power("应付款增加单过账", false)]
        Pass,

        [Power("应付款增加单调阅", false)]
        Load,

        [Power("应付款增加单删除", false)]
        Delete,

        [Power("打印", false)]
        Print,

        /// <summary>
        /// Values are implicit and count up from SeePage at 0, so Export is 7.
        /// </summary>
        [Power("导出", false)]
        Export
    }
}
