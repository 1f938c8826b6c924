/*
 * Contract for the allot bill service: on top of the shared base, save, pass and auditing
 * contracts, it loads a bill by id, builds an AllotBillOutput from an allot apply bill, and
 * reverses bills through RedWord.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBill
{
    /// <summary>
    /// LoadAllotApplyBill takes the apply bill id together with a List&lt;int&gt; of order ids, and
    /// RedWord's skipconfirm parameter defaults to false.
    /// </summary>
    public interface IAllotBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<AllotBillInput>, IPassBillCoreAppProvider<AllotBillInput>, IBillAuditingAppService<AllotBillInput>
    {
        /// <summary>
        /// 获取调拨单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        AllotBillOutput LoadBill(long billNumberID);

        /// <summary>
        /// 获取调拨申请单 生成数据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        AllotBillOutput LoadAllotApplyBill(long billnumberId, List<int> OrderIds);

        /// <summary>
        /// 冲红操作
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <returns></returns>
        BillResultOutput RedWord(CommonModules.PageParam.Selectors.BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);
    }
}
