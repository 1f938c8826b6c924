namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseAllocateBill.Dtos
{
    /// <summary>
    /// 费用分摊单输出
    /// </summary>
    public class ExpenseAllocateBillOutput
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ExpenseAllocateBillOutput()
        {

        }
    }
}
