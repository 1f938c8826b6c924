/*
 * Domain contract with only Save and Pass for StGatherBillEntity, each returning a
 * BillHandleResult.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Buy.StGatherBill.Domain
{
    public interface IStGatherBillDomainService
    {
        BillHandleResult Save(StGatherBillEntity entity);
        BillHandleResult Pass(StGatherBillEntity entity);
    }
}
