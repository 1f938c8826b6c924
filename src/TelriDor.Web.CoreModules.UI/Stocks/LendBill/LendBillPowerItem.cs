using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Stocks.LendBill
{
    /// <summary>
    /// 借出单权限项
    /// </summary>

    public enum LendBillPowerItem
    {
        /// <summary>
        /// 保存
        /// </summary>
        [Power("保存")]
        Save,
        /// <summary>
        /// 删除
        /// </summary>
        [Power("删除")]
        Delete,
        /// <summary>
        /// 打印
        /// </summary>
        [Power("打印")]
        Print
    }
}
