/*
 * Declares only Save and Pass for ExpenseHappenBillInput, each returning a BillResultOutput, with
 * no inherited provider interfaces.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseHappenBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseHappenBill
{
    public interface IExpenseHappenBillAppService
    {
        BillResultOutput Save(ExpenseHappenBillInput input);

        BillResultOutput Pass(ExpenseHappenBillInput input);
    }
}
