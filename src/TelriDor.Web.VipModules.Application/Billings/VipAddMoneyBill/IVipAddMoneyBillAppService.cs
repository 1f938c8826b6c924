/*
 * Declares the same save, pass and load contract for the single top-up bill, using its own input
 * and output types alongside the inherited auditing and base operations.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBill.Dtos;

namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBill
{
    public interface IVipAddMoneyBillAppService: IBillAuditingAppService<VipAddMoneyBillInput>, IBillBaseAppService
    {
        BillResultOutput Save(VipAddMoneyBillInput input);

        BillResultOutput Pass(VipAddMoneyBillInput input);

        /// <summary>
        /// 读取单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        VipAddMoneyBillOutput LoadBill(long billNumberID);
    }
}
