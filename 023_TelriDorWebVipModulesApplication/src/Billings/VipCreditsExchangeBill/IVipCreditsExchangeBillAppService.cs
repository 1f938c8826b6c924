using TelriDor.Web.Core.Billings;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill.Dtos;

namespace TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill
{
    /// <summary>
    /// Points-exchange bill service; loading is by bill number like the top-up bills.
    /// </summary>
    public interface IVipCreditsExchangeBillAppService : IBillAuditingAppService<VipCreditsExchangeBillInput>
    {

        /// <summary>
        /// 读取单据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        VipCreditsExchangeBillOutput LoadBill(long billnumberId);
    }
}
