/*
 * Returns a SelfMadeReceiveBillIndex_SaveDto for a given SelfMadeReceiveinput through GetTaskBill,
 * so the API-side input maps to one save DTO per call.
 */
using TelriDor.Web.Api.OtherParameterTask.SelfMadeReceiveBill.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;

namespace TelriDor.Web.Api.OtherParameterTask.SelfMadeReceiveBill
{
    public interface IApiSelfMadeReceiveBill
    {
        SelfMadeReceiveBillIndex_SaveDto GetTaskBill(SelfMadeReceiveinput input);
    }
}
