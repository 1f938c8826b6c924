/*
 * Declares the purchase invoice bill operations: saving a bill into a BillHandleResult, and
 * loading one by ID.
 */
namespace TelriDor.Web.CoreModules.Core.Arap.BuyInvoiceBill.Domain
{
    using TelriDor.Web.Core.Billings;
    using TelriDor.DbConnection;

    public interface IBuyInvoiceBillDomainService
    {
        BillHandleResult Save(BuyInvoiceBillEntity entity);

        BuyInvoiceBillOutputEntity LoadBill(long billNumberID);
    }
}
