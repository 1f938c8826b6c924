using TelriDor.Web.BasicConfigModules.Application.Dto.PriceInfo;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.BasicConfigModules.Application.Services.PriceInfo
{
    /// <summary>
    /// Service contract for price bills: load, save and pass.
    /// </summary>
    public interface IPriceBaseDataAppSevice
    {
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        PriceBillDto LoadBill(LoadBillInput input);

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Save(PriceBillDto input);
    }
}
