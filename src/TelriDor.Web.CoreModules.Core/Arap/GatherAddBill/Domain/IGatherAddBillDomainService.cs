/*
 * Declares the gather-add bill operations: Save and Pass, each returning a BillHandleResult, and
 * LoadBill by ID.
 */
namespace TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Domain
{
    using TelriDor.Web.Core.Billings;

    public interface IGatherAddBillDomainService
    {
        BillHandleResult Save(GatherAddBillEntity entity);

        BillHandleResult Pass(GatherAddBillEntity entity);

        GatherAddBillOutputEntity LoadBill(long billNumberID);
    }
}
