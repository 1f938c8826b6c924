using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractQCItems
{
    /// <summary>
    /// 委外检验项目单领域服务接口
    /// </summary>
    public interface ISubcontractQCItemsDomainService : ISaveBillDomainProvider<Bill_SubcontractQCItemsBillEntity>
    {
    }
}
