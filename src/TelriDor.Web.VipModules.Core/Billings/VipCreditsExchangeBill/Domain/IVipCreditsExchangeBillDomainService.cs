/*
 * Credits-exchange bills get Save and Pass, both returning BillHandleResult, plus LoadBill, which
 * takes a long id and returns the output entity.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.VipModules.Core.Billings.VipCreditsExchangeBill.Domain
{
    public interface IVipCreditsExchangeBillDomainService
    {
        BillHandleResult Save(VipCreditsExchangeBillEntity entity);

        BillHandleResult Pass(VipCreditsExchangeBillEntity entity);

        VipCreditsExchangeBillOutputEntity LoadBill(long billnumberId);
    }
}
