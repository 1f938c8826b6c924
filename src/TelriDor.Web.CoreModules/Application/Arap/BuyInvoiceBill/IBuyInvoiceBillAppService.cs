using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap.BuyInvoiceBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Arap.BuyInvoiceBill
{
    /// <summary>
    /// Purchase invoice contract that stands alone. It inherits none of the shared base, licence or
    /// audit contracts, so it has only save and load.
    /// </summary>
    public interface IBuyInvoiceBillAppService
    {
        /// <summary>
        /// 保存操作，并输出返回信息处理
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(BuyInvoiceBillInput input);
        /// <summary>
        /// 加载操作
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        BuyInvoiceBillOutput LoadBill(long billnumberId);
    }
}
