/*
 * Declares a two-call contract for FixedBuyBillInput: Save and Pass, each returning a
 * BillResultOutput.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.FixedBuyBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.FixedBuyBill
{
    public interface IFixedBuyBillAppService
    {
        BillResultOutput Save(FixedBuyBillInput input);

        BillResultOutput Pass(FixedBuyBillInput input);
    }
}
