/*
 * Contract for bargain price promotion rule bills: save, pass, and a load keyed by an int ID and
 * an int PromotionType rather than a long bill number ID.
 */
using TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.PromoRuleBill.Domain
{
    public interface IBargainPricePromoRuleBillDomainService
    {
        // 保存
        BillHandleResult Save(BargainPricePromoRuleBillEntity entity);

        //审核
        BillHandleResult Pass(BargainPricePromoRuleBillEntity entity);

        //单据初始化
        BargainPricePromoRuleBillOutputEntity LoadBill(int ID, int PromotionType);

    }
}
