/*
 * Declares only Save and Pass for ExpenseAllocateBillInput, each returning a BillResultOutput,
 * with no inherited provider interfaces.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseAllocateBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseAllocateBill
{
    public interface IExpenseAllocateBillAppService
    {
        BillResultOutput Save(ExpenseAllocateBillInput input);

        BillResultOutput Pass(ExpenseAllocateBillInput input);
    }
}
