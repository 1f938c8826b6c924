using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.CutOffPromoRuleBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Sale.CutOffPromoRuleBill
{
    /// <summary>
    /// 日结-日结促销规则单据接口
    /// </summary>
    public interface ICutOffPromoRuleBillAppService
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(CutOffPromoRuleBillInput input);

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="PromotionType"></param>
        /// <returns></returns>
        CutOffPromoRuleBillOutput LoadBill(int id, int PromotionType);

        /// <summary>
        /// 获取新增单据
        /// </summary>
        /// <returns></returns>
        CutOffPromoRuleBillOutput NewBill();
    }
}
