/*
 * Contract for discount promotion rule bills. Save takes the entity, and LoadBill is keyed by an
 * int ID and an int PromotionType rather than a long bill number.
 */
using TelriDor.Web.CoreModules.Core.Sale.DiscountPromoRuleBill;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.DiscountPromoRuleBill
{
    public interface IDiscountPromoRuleBillDomainService
    {
        // 保存
        BillHandleResult Save(DiscountPromoRuleBillEntity entity);

        //单据初始化
        DiscountPromoRuleBillOutputEntity LoadBill(int ID, int PromotionType);
    }
}
