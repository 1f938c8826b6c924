/*
 * Declares Save and Pass for a BargainPricePromoRuleBillEntity. LoadBill is keyed by an int ID
 * plus a PromotionType rather than a long bill number.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain
{
    public interface IBargainPricePromoRuleBillDomainService
    {
        BillHandleResult Save(BargainPricePromoRuleBillEntity entity);
        BillHandleResult Pass(BargainPricePromoRuleBillEntity entity);
        BargainPricePromoRuleBillOutputEntity LoadBill(int ID, int PromotionType);

    }
}
