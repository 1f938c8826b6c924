using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Stocks.BorrowBill
{
    /// <summary>
    /// Standalone contract with only Save and Pass. It inherits none of the shared bill interfaces.
    /// </summary>
    public interface IBorrowBillAppService
    {
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(BorrowBillInput input);
        /// <summary>
        /// 审核数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Pass(BorrowBillInput input);
    }
}
