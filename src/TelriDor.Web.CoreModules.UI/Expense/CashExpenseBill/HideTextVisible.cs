namespace TelriDor.Web.CoreModules.UI.Expense.CashExpenseBill
{
    /// <summary>
    /// A grid column's state in the bill grid's visibility rights (the numbers as the payment reduce bill's page reads them).
    /// </summary>
    public enum HideTextVisible
    {
        /// <summary>
        /// 可见不可编辑
        /// </summary>
        ReadOnly = 1,
        /// <summary>
        /// 不可见
        /// </summary>
        Hidden = 2
    }
}
