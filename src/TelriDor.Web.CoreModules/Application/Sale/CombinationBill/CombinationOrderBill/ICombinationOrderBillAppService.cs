using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationOrderBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationOrderBill
{
    /// <summary>
    /// 组合采购订单接口
    /// </summary>
    public interface ICombinationOrderBillAppService
    {
        /// <summary>
        /// 保存组合单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(CombinationOrderBillInput input);

        /// <summary>
        /// 获取组合单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        CombinationOrderBillOutput LoadBill(long billNumberID);
    }
}
