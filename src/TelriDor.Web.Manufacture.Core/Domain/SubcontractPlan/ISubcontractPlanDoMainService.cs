using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Entitys;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractPlan
{
    /// <summary>
    /// 委外计划单领域服务接口
    /// </summary>
    public interface ISubcontractPlanDoMainService : ISaveBillDomainProvider<Bill_SubcontractOrderIndex_Entity>
    {
    }
}
