/*
 * Domain contract with only Save and Pass for ExpenseAllocateBillEntity, each returning a
 * BillHandleResult.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseAllocateBill.Domain
{
    public interface IExpenseAllocateBillDomainService
    {
        BillHandleResult Save(ExpenseAllocateBillEntity entity);
        BillHandleResult Pass(ExpenseAllocateBillEntity entity);
    }
}
