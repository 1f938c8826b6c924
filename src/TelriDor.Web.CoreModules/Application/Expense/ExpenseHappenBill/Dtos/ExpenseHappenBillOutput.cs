namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseHappenBill.Dtos
{
    /// <summary>
    /// 费用发生单输出
    /// </summary>
    public class ExpenseHappenBillOutput
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ExpenseHappenBillOutput()
        {

        }
    }
}
