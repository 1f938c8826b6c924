/*
 * Consume-adjust bills expose only Save, which returns a BillHandleResult.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.VipModules.Core.Billings.VipConsumeAdjustBill.Domain
{
    public interface IVipConsumeAdjustBillDomainService
    {
        BillHandleResult Save(VipConsumeAdjustBillEntity entity);
    }
}
