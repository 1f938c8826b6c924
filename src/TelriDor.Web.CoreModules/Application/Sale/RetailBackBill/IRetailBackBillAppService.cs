/*
 * Contract for the retail return bill service: shared base, save, pass and auditing contracts plus
 * single loading and batch printing.
 */
using TelriDor.Web.CoreModules.Application.Sale.RetailBackBill.Dtos;
using TelriDor.Web.Core.Billings;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.RetailBackBill
{
    public interface IRetailBackBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<RetailBackBillInput>, IPassBillCoreAppProvider<RetailBackBillInput>, IBillAuditingAppService<RetailBackBillInput>
    {
        /// <summary>
        /// 获取零售退货单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        RetailBackBill_LoadBillDto LoadBill(long billNumberID);

        /// <summary>
        /// Returns a list of the same RetailBackBill_LoadBillDto type that LoadBill gives for one
        /// bill.
        /// </summary>
        List<RetailBackBill_LoadBillDto> BacthPrintBill(Application.Common.Dtos.BillNumberIdDto billNumberIDList);
    }

}
