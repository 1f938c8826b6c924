namespace TelriDor.Web.CoreModules.Application.Application.Expense.ExpenseDistributionBill
{
    /// <summary>
    /// 费用分摊单应用服务（其方法由入库、出库费用分摊单的服务各自给出）
    /// </summary>
    public interface IExpenseDistributionBillAppService
    {
    }
}
