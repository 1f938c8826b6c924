/*
 * Declares Save and Pass for an ExpenseAllocateBillEntity, both returning a BillHandleResult, with
 * no load operation.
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
