using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Stocks.StockCheckBill
{
    /// <summary>
    /// 库存盘点单权限项
    /// </summary>
    public enum StockCheckBillPagePowerItem
    {
        /// <summary>
        /// 查看权限
        /// </summary>
        [Power("库存盘点单查看权限")]
        SeePage,

        /// <summary>
        /// 录入
        /// </summary>
        [Power("库存盘点单录入")]
        SaveDraft,

        /// <summary>
        /// 修改
        /// </summary>
        [Power("库存盘点单修改")]
        Modify,

        /// <summary>
        /// 删除
        /// </summary>
        [Power("库存盘点单删除")]
        Delete,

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
