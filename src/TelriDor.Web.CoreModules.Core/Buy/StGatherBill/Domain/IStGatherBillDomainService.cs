/*
 * Declares Save and Pass over a StGatherBillEntity, each returning a BillHandleResult to the
 * caller.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Buy.StGatherBill.Domain
{
    public interface IStGatherBillDomainService
    {
        BillHandleResult Save(StGatherBillEntity entity);

        BillHandleResult Pass(StGatherBillEntity entity);
    }
}
