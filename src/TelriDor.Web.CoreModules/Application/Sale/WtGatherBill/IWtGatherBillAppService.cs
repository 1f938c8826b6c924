using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.WtGatherBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Sale.WtGatherBill
{
    /// <summary>
    /// Standalone contract exposing only Save and Pass for the summary bill. It inherits none of
    /// the shared bill interfaces.
    /// </summary>
    public interface IWtGatherBillAppService
    {
        /// <summary>
        /// 保存微特汇总表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(WtGatherBillInput input);
        /// <summary>
        /// 审核微特汇总表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Pass(WtGatherBillInput input);
    }
}
