/*
 * Declares a two-call contract for StBackBillInput: Save and Pass, each returning a
 * BillResultOutput.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.StBackBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Buy.StBackBill
{
    public interface IStBackBillAppService
    {
        BillResultOutput Save(StBackBillInput input);

        BillResultOutput Pass(StBackBillInput input);
    }
}
