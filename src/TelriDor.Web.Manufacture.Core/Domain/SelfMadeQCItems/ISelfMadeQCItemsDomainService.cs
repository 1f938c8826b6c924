using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeQCItems
{
    /// <summary>
    /// 自制检验项目单领域服务接口
    /// </summary>
    public interface ISelfMadeQCItemsDomainService : ISaveBillDomainProvider<Bill_SelfMadeQCItemsBillEntity>, ITransientDependency
    {
    }
}
