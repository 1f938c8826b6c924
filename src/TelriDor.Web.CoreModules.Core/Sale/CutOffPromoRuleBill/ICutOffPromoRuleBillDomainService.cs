/*
 * Declares saving a CutOffPromoRuleBillEntity and loading its output by an int ID together with a
 * PromotionType.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.CutOffPromoRuleBill
{
    public interface ICutOffPromoRuleBillDomainService
    {
        BillHandleResult Save(CutOffPromoRuleBillEntity entity);

        CutOffPromoRuleBillOutputEntity LoadBill(int ID, int PromotionType);
    }
}
