/*
 * Has the same shape as the batch service, but for single top-up bills: Save, Pass, and LoadBill
 * by long id.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill.Domain
{
    public interface IVipAddMoneyBillDomainService
    {
        BillHandleResult Save(VipAddMoneyBillEntity entity);

        BillHandleResult Pass(VipAddMoneyBillEntity entity);

        VipAddMoneyBillOutputEntity LoadBill(long billNumberID);
    }
}
