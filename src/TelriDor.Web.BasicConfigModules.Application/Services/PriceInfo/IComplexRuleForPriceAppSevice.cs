using TelriDor.Web.BasicConfigModules.Application.Dto.PriceInfo;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.BasicConfigModules.Application.Services.PriceInfo
{
    /// <summary>
    /// Service contract for complex price rule bills: load, save, update, make valid or invalid,
    /// and delete.
    /// </summary>
    public interface IComplexRuleForPriceAppSevice
    {
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        ComplexRuleForPriceBillDto LoadBill(long input);

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(ComplexRuleForPriceBillDto input);

        /// <summary>
        /// 修改单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Update(ComplexRuleForPriceBillDto input);

        /// <summary>
        /// 生效
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        int Vaild(int input);

        /// <summary>
        /// 失效
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        int Vitiat(int input);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="billindex"></param>
        /// <returns></returns>
        int Delete(int billindex);
    }
}
