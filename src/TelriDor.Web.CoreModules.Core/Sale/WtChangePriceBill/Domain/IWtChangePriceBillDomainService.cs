/*
 * Declares Save and Pass for a WtChangePriceBillEntity; both report their outcome as a
 * BillHandleResult.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.WtChangePriceBill.Domain
{
    public interface IWtChangePriceBillDomainService
    {
        BillHandleResult Save(WtChangePriceBillEntity entity);

        BillHandleResult Pass(WtChangePriceBillEntity entity);
    }
}
