using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Entitys;
namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractStockCheckIndex
{
    /// <summary>
    /// 委外盘点单保存领域服务接口
    /// </summary>
    public interface ISubcontractStockCheckDomainService : ISaveBillDomainProvider<Bill_SubcontractStockCheckIndex_Entity>
    {
    }
}
