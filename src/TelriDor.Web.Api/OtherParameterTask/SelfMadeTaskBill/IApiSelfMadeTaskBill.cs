/*
 * Declares the conversion of external self-made task input into a self-made task bill save DTO.
 */
using TelriDor.Web.Api.OtherParameterTask.SelfMadeTaskBill.Dto;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;

namespace TelriDor.Web.Api.OtherParameterTask.SelfMadeTaskBill
{
    public interface IApiSelfMadeTaskBill
    {
        SelfMadeTaskOrderIndex_SaveDto GetPlanBill(ApiSelfMadeTaskInput input);
    }
}
