/*
 * Declares saving a SaleInvoiceBillEntity, which returns a BillHandleResult, and loading its
 * output entity by bill number.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain
{
    public interface ISaleInvoiceBillDomainService
    {
        BillHandleResult Save(SaleInvoiceBillEntity entity);

        SaleInvoiceBillOutputEntity LoadBill(long billNumberID);
    }
}
