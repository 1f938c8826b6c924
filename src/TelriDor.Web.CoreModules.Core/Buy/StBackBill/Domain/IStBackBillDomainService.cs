/*
 * Declares Save and Pass for a StBackBillEntity, each returning a BillHandleResult; this interface
 * offers no LoadBill.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Buy.StBackBill.Domain
{
    public interface IStBackBillDomainService
    {
        BillHandleResult Save(StBackBillEntity entity);

        BillHandleResult Pass(StBackBillEntity entity);

    }
}
