/*
 * Declares a two-call contract for FixedSaleBillInput: Save and Pass, each returning a
 * BillResultOutput.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.FixedSaleBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.FixedSaleBill
{
    public interface IFixedSaleBillAppService
    {
        BillResultOutput Save(FixedSaleBillInput input);

        BillResultOutput Pass(FixedSaleBillInput input);
    }
}
