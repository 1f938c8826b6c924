/*
 * Declares Save and Pass for a PriceResponseBillEntity, both returning a BillHandleResult; no load
 * operation is offered.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain
{
    public interface IPriceResponseBillDomainService
    {
        BillHandleResult Save(PriceResponseBillEntity entity);

        BillHandleResult Pass(PriceResponseBillEntity entity);

    }
}
