using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Entitys;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeStockCheckIndex
{
    /// <summary>
    /// 自制盘点单保存领域服务接口
    /// </summary>
    public interface ISelfMadeStockCheckDomainService : ISaveBillDomainProvider<Bill_SelfMadeStockCheckIndex_Entity>
    {
    }
}
