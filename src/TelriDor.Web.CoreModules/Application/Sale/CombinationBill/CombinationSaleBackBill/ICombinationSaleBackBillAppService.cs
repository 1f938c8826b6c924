using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBackBill.Dtos;
using TelriDor.Web.Core.Billings;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBackBill
{
    /// <summary>
    /// 组合销售退货单接口
    /// </summary>
    public interface ICombinationSaleBackBillAppService
    {
        /// <summary>
        /// 保存组合单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(CombinationSaleBackBillInput input);
        /// <summary>
        /// 审核组合单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Pass(CombinationSaleBackBillInput input);
        /// <summary>
        /// 获取组合单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        CombinationSaleBackBillOutput LoadBill(long billNumberID);

        /// <summary>
        /// The ids come in as a single string rather than a list. Callers must send them in the
        /// format the implementation parses, and each returned item is a detail row, not a full
        /// bill.
        /// </summary>
        List<CombinationSaleBackBillDetailOutput> LoadDetail(string ids);
    }
}
