using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill.Dtos;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill
{
    /// <summary>
    /// 组合销售接口
    /// </summary>
    public interface ICombinationSaleBillAppService
    {
        /// <summary>
        /// 保存组合单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(CombinationSaleBillInput input);
        /// <summary>
        /// 审核组合单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Pass(CombinationSaleBillInput input);

        /// <summary>
        /// 获取组合单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        CombinationSaleBillOutput LoadBill(long billNumberID);

        /// <summary>
        /// 生成 促销单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillHandleResult DoPromoCheckFilter(CombinationSaleBillInput input);

        /// <summary>
        /// This is one step of the promotion flow. It sits alongside LoadBeforePromoBill and
        /// DoDeletePromoBillHis, which both work by the id of the bill saved before promotion. Any
        /// history saved here should be removed through DoDeletePromoBillHis once it is no longer
        /// needed.
        /// </summary>
        BillResultOutput SaveBeforePromoteData(CombinationSaleBillInput input);

        /// <summary>
        /// 获取打折前组合销售单
        /// </summary>
        /// <param name="BeforePromoBillnumberID"></param>
        /// <returns></returns>
        CombinationSaleBillOutput LoadBeforePromoBill(long BeforePromoBillnumberID);

        /// <summary>
        /// 删除 促销途中保存的单
        /// </summary>
        /// <param name="beforePromoBillnumberID"></param>
        void DoDeletePromoBillHis(long beforePromoBillnumberID);
    }
}
