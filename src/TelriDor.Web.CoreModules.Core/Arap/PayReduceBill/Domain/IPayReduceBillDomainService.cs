/*
 * Declares the pay-reduce bill operations: Save and Pass, each returning a BillHandleResult, and
 * loading a bill by ID.
 */
namespace TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Domain
{
    using TelriDor.Web.Core.Billings;

    public interface IPayReduceBillDomainService
    {
        BillHandleResult Save(PayReduceBillEntity entity);

        BillHandleResult Pass(PayReduceBillEntity entity);

        PayReduceBillOutputEntity LoadBill(long billNumberID);
    }
}
