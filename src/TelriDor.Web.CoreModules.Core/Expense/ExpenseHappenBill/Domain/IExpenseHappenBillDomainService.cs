/*
 * Declares Save and Pass for an ExpenseHappenBillEntity, both returning a BillHandleResult, with
 * no load operation.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseHappenBill.Domain
{
    public interface IExpenseHappenBillDomainService
    {
        BillHandleResult Save(ExpenseHappenBillEntity entity);

        BillHandleResult Pass(ExpenseHappenBillEntity entity);
    }
}
