/*
 * Part of the partial price response bill contract: this Save receives the bill wrapped in a
 * DomainEntityContext instead of a bare entity.
 */
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain
{
    public partial interface IPriceResponseBillDomainService
    {
        BillHandleResult Save(DomainEntityContext<PriceResponseBillEntity> doMainContext);
    }
}
