/*
 * Declares the batch top-up bill service: saving and passing a bill from its input, and loading
 * one by bill number id as output, alongside the inherited auditing and base bill operations.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos;

namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill
{
    public interface IVipAddMoneyBatchBillAppService : IBillAuditingAppService<VipAddMoneyBatchBillInput>, IBillBaseAppService
    {
        /// <summary>
        /// 读取单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        BillResultOutput Save(VipAddMoneyBatchBillInput input);

        BillResultOutput Pass(VipAddMoneyBatchBillInput input);

        VipAddMoneyBatchBillOutput LoadBill(long billNumberID);
    }
}
