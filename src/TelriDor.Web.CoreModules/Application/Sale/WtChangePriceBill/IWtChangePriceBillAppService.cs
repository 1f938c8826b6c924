using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.WtChangePriceBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Sale.WtChangePriceBill
{
    /// <summary>
    /// Standalone contract exposing only Save and Pass. It inherits none of the shared bill
    /// interfaces.
    /// </summary>
    public interface IWtChangePriceBillAppService
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(WtChangePriceBillInput input);
        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Pass(WtChangePriceBillInput input);
    }
}
