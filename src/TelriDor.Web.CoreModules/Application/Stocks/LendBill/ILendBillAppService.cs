using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.LendBill.Dtos;
namespace TelriDor.Web.CoreModules.Application.Stocks.LendBill
{
    /// <summary>
    /// Standalone contract with only Save and Pass. It inherits none of the shared bill interfaces.
    /// </summary>
    public interface ILendBillAppService
    {
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(LendBillInput input);
        /// <summary>
        /// 审核数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Pass(LendBillInput input);
    }
}
