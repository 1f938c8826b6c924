using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.LendBackBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Stocks.LendBackBill
{
    /// <summary>
    /// Standalone contract with only Save and Pass. It inherits none of the shared bill interfaces.
    /// </summary>
    public interface ILendBackBillAppService
    {
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(LendBackBillInput input);
        /// <summary>
        /// 审核数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Pass(LendBackBillInput input);
    }
}
