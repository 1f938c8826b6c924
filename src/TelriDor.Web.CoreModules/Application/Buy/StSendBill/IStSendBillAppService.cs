/*
 * Declares a two-call contract for StSendBillInput: Save and Pass, each returning a
 * BillResultOutput.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.StSendBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Buy.StSendBill
{
    public interface IStSendBillAppService
    {
        BillResultOutput Save(StSendBillInput input);

        BillResultOutput Pass(StSendBillInput input);
    }
}
