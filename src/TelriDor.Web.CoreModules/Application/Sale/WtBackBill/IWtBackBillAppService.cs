using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.WtBackBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Sale.WtBackBill
{
    /// <summary>
    /// Standalone contract with only Save and Pass. It has no LoadBill, so loading happens
    /// elsewhere.
    /// </summary>
    public interface IWtBackBillAppService
    {
        /// <summary>
        /// 保存微特退货单数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(WtBackBillInput input);
        /// <summary>
        /// 审核微特退货单数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Pass(WtBackBillInput input);
    }
}
