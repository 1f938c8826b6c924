using TelriDor.Web.CoreModules.Application.Sale.DiscountPromoRuleBill.Dtos;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Application.Sale.DiscountPromoRuleBill
{
    /// <summary>
    /// Promotion rule bills are keyed by an int id together with a promotion type, not by a long
    /// bill number. LoadBill therefore needs both values to find a rule.
    /// </summary>
    public interface IDiscountPromoRuleBillAppService
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(DiscountPromoRuleBillInput input);

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="PromotionType"></param>
        /// <returns></returns>
        DiscountPromoRuleBillOutput LoadBill(int id, int PromotionType);

        /// <summary>
        /// 获取新增单据
        /// </summary>
        /// <returns></returns>
        DiscountPromoRuleBillOutput NewBill();
    }
}
