using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Entitys;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadePlan
{
    /// <summary>
    /// 生产计划单领域服务接口
    /// </summary>
    public interface ISelfMadePlanDoMainService : ISaveBillDomainProvider<Bill_SelfMadeOrderIndex_Entity>, ITransientDependency
    {
    }
}
