/*
 * Declares the app service for VIP consumption adjustment bills: IBillBaseAppService plus a Save
 * that takes the bill input and returns a BillResultOutput.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill.Dtos;

namespace TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill
{
    /// <summary>
    /// 会员消费调整单
    /// </summary>
    public interface IVipConsumeAdjustBillAppService : IBillBaseAppService
    {
        BillResultOutput Save(VipConsumeAdjustBillInput input);
    }
}
