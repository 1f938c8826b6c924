/*
 * Declares the app service for VIP credits adjustment bills: IBillBaseAppService plus a Save from
 * VipCreditsAdjustBillInput to BillResultOutput.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsAdjustBill.Dtos;

namespace TelriDor.Web.VipModules.Application.Billings.VipCreditsAdjustBill
{
    /// <summary>
    /// 会员积分调整单
    /// </summary>
    public interface IVipCreditsAdjustBillAppService : IBillBaseAppService
    {
        BillResultOutput Save(VipCreditsAdjustBillInput input);
    }
}
