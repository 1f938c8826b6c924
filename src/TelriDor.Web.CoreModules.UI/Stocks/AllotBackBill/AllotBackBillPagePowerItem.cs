using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Stocks.AllotBackBill
{
    /// <summary>
    /// 调拨退回单权限项
    /// </summary>

    public enum AllotBackBillPagePowerItem
    {
        /// <summary>
        /// 查看权限
        /// </summary>
        [Power("调拨退回单查看权限")]
        SeePage,

        /// <summary>
        /// 录入
        /// </summary>
        [Power("调拨退回单录入")]
        SaveDraft,

        /// <summary>
        /// 修改
        /// </summary>
        [Power("调拨退回单修改")]
        Modify,

        /// <summary>
        /// 过账
        /// </summary>
        [Power("调拨退回单过账")]
        Pass,

        /// <summary>
        /// 查询
        /// </summary>
        [Power("调拨退回单调阅")]
        Load,

        /// <summary>
        /// 打印
        /// </summary>
        [Power("打印")]
        Print,

        /// <summary>
        /// 导入
        /// </summary>
        [Power("导入")]
        Import,

        /// <summary>
        /// 导出
        /// </summary>
        [Power("导出")]
        Export,
    }
}
