using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Stocks.AllotApplyBill
{
    /// <summary>
    ///调货申请单权限项
    /// </summary>

    public enum AllotApplyBillPagePowerItem
    {
        /// <summary>
        /// 查看权限
        /// </summary>
        [Power("调货申请单查看权限")]
        SeePage,

        /// <summary>
        /// 录入
        /// </summary>
        [Power("调货申请单录入")]
        SaveDraft,

        /// <summary>
        /// 修改
        /// </summary>
        [Power("调货申请单修改")]
        Modify,

        /// <summary>
        /// 查询
        /// </summary>
        [Power("调货申请单调阅")]
        Load,

        /// <summary>
        /// 删除
        /// </summary>
        [Power("调货申请单删除")]
        Delete,

        /// <summary>
        /// 打印
        /// </summary>
        [Power("打印")]
        Print,

        /// <summary>
        /// 导出
        /// </summary>
        [Power("导出")]
        Export,
    }
}
