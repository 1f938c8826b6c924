/*
 * Contract for cut-off promotion rule bills. Bills are saved as an entity, and loading by an int
 * ID plus an int PromotionType returns a distinct output entity.
 */
using TelriDor.Web.CoreModules.Core.Sale.CutOffPromoRuleBill;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.CutOffPromoRuleBill
{
    public interface ICutOffPromoRuleBillDomainService
    {
        // 保存
        BillHandleResult Save(CutOffPromoRuleBillEntity entity);

        //单据初始化
        CutOffPromoRuleBillOutputEntity LoadBill(int ID, int PromotionType);

    }
}
