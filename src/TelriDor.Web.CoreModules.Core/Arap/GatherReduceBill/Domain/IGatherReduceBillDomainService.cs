/*
 * Declares the gather-reduce bill operations: Save and Pass, each returning a BillHandleResult,
 * and loading a bill by ID.
 */
namespace TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Domain
{
    using TelriDor.Web.Core.Billings;

    public interface IGatherReduceBillDomainService
    {
        BillHandleResult Save(GatherReduceBillEntity entity);

        BillHandleResult Pass(GatherReduceBillEntity entity);

        GatherReduceBillOutputEntity LoadBill(long billNumberID);
    }
}
