/*
 * Contract for the allot price bill service, which loads bills, builds them from an allot apply
 * bill and reverses them through RedWord.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill
{
    /// <summary>
    /// The base list is typed on AllotPriceBillInput, the same input type that the Save and Pass
    /// methods declared below take.
    /// </summary>
    public interface IAllotPriceBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<AllotPriceBillInput>, IPassBillCoreAppProvider<AllotPriceBillInput>, IBillAuditingAppService<AllotPriceBillInput>
    {
        BillResultOutput Save(AllotPriceBillInput input);

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Pass(AllotPriceBillInput input);

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        AllotPriceBillOutput LoadBill(long billNumberID);

        /// <summary>
        /// Has the same parameters as the allot bill service's LoadAllotApplyBill, an apply bill id
        /// and a List&lt;int&gt; of order ids, but returns this service's AllotPriceBillOutput.
        /// </summary>
        AllotPriceBillOutput LoadAllotApplyBill(long billnumberId, List<int> OrderIds);

        /// <summary>
        /// 冲红操作
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <returns></returns>
        BillResultOutput RedWord(CommonModules.PageParam.Selectors.BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);
    }
}
