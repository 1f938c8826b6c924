/*
 * Declares one conversion from external API input into a subcontract receive bill save DTO, which
 * a bill mapper and manager can then persist.
 */
using TelriDor.Web.Api.OtherParameterTask.SubcontractReceiveBill.Dto;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;

namespace TelriDor.Web.Api.OtherParameterTask.SubcontractReceiveBill
{
    public interface IApiSubcontractReceiveBill
    {
        /// <summary>
        /// 根据参数自动生成外协收货单
        /// </summary>
        /// <param name="input">参数</param>
        /// <returns>外协收货单</returns>
        SubcontractReceiveBillIndex_SaveDto GetTaskBill(ApiSubcontractReceiveBillInput input);
    }
}
