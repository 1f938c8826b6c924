namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 业务类型
    /// </summary>
    public enum StockType
    {
        /// <summary>
        /// 无
        /// </summary>
        None,
        /// <summary>
        /// 主表仓库导入
        /// </summary>
        In,
        /// <summary>
        /// 主表仓库导出
        /// </summary>
        Out,
        /// <summary>
        /// 明细表仓库导入
        /// </summary>
        DetailIn,
        /// <summary>
        /// 明细表仓库导出
        /// </summary>
        DetailOut,
        /// <summary>
        /// 明细表仓库导入导出
        /// </summary>
        Detail,
        /// <summary>
        /// 倒冲物料Out
        /// </summary>
        ImportDetailOut
    }
}
