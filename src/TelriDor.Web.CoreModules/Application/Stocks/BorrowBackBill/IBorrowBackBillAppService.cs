using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill
{
    /// <summary>
    /// Standalone contract with only Save and Pass. It inherits none of the shared bill interfaces.
    /// </summary>
    public interface IBorrowBackBillAppService
    {
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(BorrowBackBillInput input);
        /// <summary>
        /// 审核数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Pass(BorrowBackBillInput input);
    }
}
