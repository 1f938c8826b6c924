/*
 * Declares Save and Pass for a SaleBackBillEntity, each returning a BillHandleResult, and LoadBill
 * returning a SaleBackBillOutputEntity.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain
{
    public interface ISaleBackBillDomainService
    {
        BillHandleResult Save(SaleBackBillEntity entity);

        BillHandleResult Pass(SaleBackBillEntity entity);

        SaleBackBillOutputEntity LoadBill(long billNumberID);
    }
}
