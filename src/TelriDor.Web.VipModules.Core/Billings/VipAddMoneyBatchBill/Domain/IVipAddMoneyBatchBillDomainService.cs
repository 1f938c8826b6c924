/*
 * Declares the batch top-up bill operations: Save and Pass each return a BillHandleResult, and
 * LoadBill reads a bill by its long id.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Domain
{
    public interface IVipAddMoneyBatchBillDomainService
    {
        BillHandleResult Save(VipAddMoneyBatchBillEntity entity);

        BillHandleResult Pass(VipAddMoneyBatchBillEntity entity);

        VipAddMoneyBatchBillOutputEntity LoadBill(long billNumberID);
    }
}
