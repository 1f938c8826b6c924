using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity;

namespace TelriDor.Web.Manufacture.Core.Application.MRP
{
    /// <summary>
    /// MRP运算单 提供程序: the bill manager resolves it by the name MRP_VCHTYPE to save and load the run bill
    /// </summary>
    public interface IMRPComputeAppService : ISaveBillAppProvider<MRPIndexEntity>, ILoadBillAppProvider<MRPIndexEntity, LoadBillInputDto>
    {
    }
}
