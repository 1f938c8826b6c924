/*
 * Declares the conversion used by the invoker's saveplanautotaskbill path, which builds a
 * subcontract task save DTO that is then checked for products and details.
 */
using TelriDor.Web.Api.OtherParameterTask.SubcontractTaskBill.Dto;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask;

namespace TelriDor.Web.Api.OtherParameterTask.SubcontractTaskBill
{
    public interface IApiSubcontractTaskBill
    {
        /// <summary>
        /// 根据参数自动生成外协任务单
        /// </summary>
        /// <param name="input">参数</param>
        /// <returns>外协任务单</returns>
        SubcontractTaskOrderIndex_SaveDto GetPlanBill(ApiSubcontractTaskInput input);
    }
}
