using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPlan
{
    /// <summary>
    /// 委外计划单应用服务接口
    /// </summary>
    public interface ISubcontractPlanAppService : ISaveBillAppProvider<SubcontractPlanOrderIndexDto>, ILoadBillAppProvider<SubcontractPlanOrderIndex_LoadBillDto, LoadBillInputDto>, INewBillAppProvider<SubcontractPlanOrderIndex_LoadBillDto, LoadBillInputDto>
    {
    }
}
