namespace TelriDor.Web.CoreModules.UI.Expense.ExpenseBill
{
    /// <summary>
    /// The import types of expense bills that other bills generate, which the full modification refuses.
    /// </summary>
    public enum BillNOListType
    {
        // numbers not shown by the project
        /// <summary>
        /// 组装拆卸生成
        /// </summary>
        AssemblyAndSplit = 2700,
        /// <summary>
        /// 销售出库生成
        /// </summary>
        SalesOut = 2701,
        /// <summary>
        /// 采购入库生成
        /// </summary>
        StockIn = 2702
    }
}
