/*
 * Declares saving a DiscountPromoRuleBillEntity and loading its output, keyed by an int ID and a
 * PromotionType.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.DiscountPromoRuleBill
{
    public interface IDiscountPromoRuleBillDomainService
    {
        BillHandleResult Save(DiscountPromoRuleBillEntity entity);
        DiscountPromoRuleBillOutputEntity LoadBill(int ID, int PromotionType);

    }
}
