/*
 * Declares a two-call contract for FixedDepBillInput: Save and Pass, each returning a
 * BillResultOutput.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.FixedDepBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.FixedDepBill
{
    public interface IFixedDepBillAppService
    {
        BillResultOutput Save(FixedDepBillInput input);

        BillResultOutput Pass(FixedDepBillInput input);
    }
}
