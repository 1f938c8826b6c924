/*
 * Domain contract with only Save and Pass for ExpenseHappenBillEntity, each returning a
 * BillHandleResult.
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
