/*
 * Declares the gathering bill operations: Save, Pass, PassReBalance and DeleteProcess, each taking
 * the bill entity and returning a BillHandleResult, plus LoadBill by ID.
 */
namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    using TelriDor.Web.Core.Billings;

    public interface IGatheringBillDomainService
    {
        BillHandleResult Save(GatheringBillEntity entity);

        BillHandleResult Pass(GatheringBillEntity entity);

        GatheringBillOutputEntity LoadBill(long billNumberID);


        BillHandleResult PassReBalance(GatheringBillEntity entity);

        BillHandleResult DeleteProcess(GatheringBillEntity entity);
    }
}
