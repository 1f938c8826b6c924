/*
 * Domain contract with only Save and Pass for StChangePriceBillEntity, each returning a
 * BillHandleResult.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Buy.StChangePriceBill.Domain
{
    public interface IStChangePriceBillDomainService
    {
        BillHandleResult Save(StChangePriceBillEntity entity);
        BillHandleResult Pass(StChangePriceBillEntity entity);
    }
}
