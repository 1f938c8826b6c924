/*
 * Contract for the retail bill service: beyond the shared save, pass and auditing contracts, it
 * loads, batch-prints and reverses bills, and runs promotion handling, where bills held during a
 * discount promotion are saved, loaded and deleted by their own long id.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.RetailBill.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.RetailBill
{
    public interface IRetailBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<RetailBillInput>, IPassBillCoreAppProvider<RetailBillInput>, IBillAuditingAppService<RetailBillInput>
    {
        /// <summary>
        /// 获取零售单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        RetailBill_LoadBillDto LoadBill(long billNumberID);

        /// <summary>
        /// The BillNumberIdDto type is fully qualified because this file does not import its
        /// namespace.
        /// </summary>
        List<RetailBill_LoadBillDto> BacthPrintBill(CoreModules.Application.Application.Common.Dtos.BillNumberIdDto billNumberIDList);

        /// <summary>
        /// 促销处理
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillHandleResult DoPromoCheckFilter(RetailBillInput input);

        /// <summary>
        /// Returns a BillResultOutput, like the inherited save methods.
        /// </summary>
        BillResultOutput SaveBeforePromoteData(RetailBillInput input);

        /// <summary>
        /// 获取到打折促销过程中的零售单
        /// </summary>
        /// <param name="BeforePromoBillnumberID"></param>
        /// <returns></returns>
        RetailBill_LoadBillDto LoadBeforePromoBill(long BeforePromoBillnumberID);

        /// <summary>
        /// Takes the same kind of long id as LoadBeforePromoBill and returns nothing.
        /// </summary>
        void DoDeletePromoBillHis(long beforePromoBillnumberID);
        /// <summary>
        /// 冲红操作
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <returns></returns>
        BillResultOutput RedWord(CommonModules.PageParam.Selectors.BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);
    }
}
