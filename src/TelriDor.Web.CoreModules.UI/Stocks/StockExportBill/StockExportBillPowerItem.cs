using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Stocks.StockExportBill
{
    /// <summary>
    /// Permission items for the stock export bill page; unlike most bill pages, it only has save,
    /// delete and print.
    /// </summary>
    public enum StockExportBillPowerItem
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
