/*
 * Declares the pay-add bill operations: Save and Pass, each returning a BillHandleResult, and
 * LoadBill by ID.
 */
namespace TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain
{
    using TelriDor.Web.Core.Billings;

    public interface IPayAddBillDomainService
    {
        BillHandleResult Save(PayAddBillEntity entity);

        BillHandleResult Pass(PayAddBillEntity entity);

        PayAddBillOutputEntity LoadBill(long billNumberID);
    }
}
