/*
 * Declares Save and Pass for a StChangePriceBillEntity; both report their outcome as a
 * BillHandleResult, and nothing is loaded.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Buy.StChangePriceBill.Domain
{
    public interface IStChangePriceBillDomainService
    {
        BillHandleResult Save(StChangePriceBillEntity entity);

        BillHandleResult Pass(StChangePriceBillEntity entity);
    }
}
