/*
 * Declares the save, pass and load contract for the credits exchange bill. Load takes a bill
 * number id, and Save and Pass both return a BillResultOutput.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill.Dtos;

namespace TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill
{
    public interface IVipCreditsExchangeBillAppService : IBillAuditingAppService<VipCreditsExchangeBillInput>, IBillBaseAppService
    {

        /// <summary>
        /// 读取单据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        BillResultOutput Save(VipCreditsExchangeBillInput input);

        BillResultOutput Pass(VipCreditsExchangeBillInput input);

        VipCreditsExchangeBillOutput LoadBill(long billnumberId);
    }
}
