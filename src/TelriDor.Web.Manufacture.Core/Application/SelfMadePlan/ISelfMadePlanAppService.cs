using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadePlan
{
    /// <summary>
    /// 生产计划单应用服务接口
    /// </summary>
    public interface ISelfMadePlanAppService : ISaveBillAppProvider<SelfMadePlanOrderIndexDto>, ILoadBillAppProvider<SelfMadePlanOrderIndex_LoadBillDto, LoadBillInputDto>, INewBillAppProvider<SelfMadePlanOrderIndex_LoadBillDto, LoadBillInputDto>
    {
    }
}
