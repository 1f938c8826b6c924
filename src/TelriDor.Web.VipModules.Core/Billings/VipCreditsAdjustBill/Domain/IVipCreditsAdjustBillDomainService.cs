/*
 * Credits-adjust bills expose only Save, which returns a BillHandleResult.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.VipModules.Core.Billings.VipCreditsAdjustBill.Domain
{
    public interface IVipCreditsAdjustBillDomainService
    {
        BillHandleResult Save(VipCreditsAdjustBillEntity entity);
    }
}
