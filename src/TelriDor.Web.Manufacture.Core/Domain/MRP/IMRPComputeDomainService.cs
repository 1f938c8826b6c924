using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity;

namespace TelriDor.Web.Manufacture.Core.Domain.MRP
{
    /// <summary>
    /// MRP运算单的领域服务: saves the run bill (MRPComputeDomainService)
    /// </summary>
    public interface IMRPComputeDomainService
    {
        BillHandleResult Save(DomainEntityContext<MRPIndexEntity> context);
    }
}
