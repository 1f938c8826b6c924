using TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill.Dtos;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Application.Sale.PromoRuleBill
{
    /// <summary>
    /// Pass and Audit both take the same input and return the same result type. Callers pick
    /// between them by name, so check which one the implementation wires to the approval flow
    /// before changing either.
    /// </summary>
    public interface IBargainPricePromoRuleBillAppService
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(BargainPricePromoRuleBillInput input);
        
        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Pass(BargainPricePromoRuleBillInput input);

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="PromotionType"></param>
        /// <returns></returns>
        BargainPricePromoRuleBillOutput LoadBill(int id, int PromotionType);

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="inputBill"></param>
        /// <returns></returns>
        BillResultOutput Audit(BargainPricePromoRuleBillInput inputBill);

        /// <summary>
        /// 获取新增单据
        /// </summary>
        /// <returns></returns>
        BargainPricePromoRuleBillOutput NewBill();
    }
}
