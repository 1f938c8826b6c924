/*
 * Holds the same three members as the PreSettleBill service, with PreSettlePay types. They are an
 * order-based build into a MoneyBill_LoadOrderIndex, a load by bill number id, and red-word
 * reversal whose skipconfirm defaults to false.
 */
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill
{
    /// <summary>
    /// Base contracts match those of the PreSettleBill service but are closed over
    /// PreSettlePayBillInput, so the two services stay parallel.
    /// </summary>
    public interface IPreSettlePayBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<PreSettlePayBillInput>, ILicenseIdentifier, IPassBillCoreAppProvider<PreSettlePayBillInput>, IBillAuditingAppService<PreSettlePayBillInput>
    {
        /// <summary>
        /// 特定预付核销生成付款单
        /// </summary>
        /// <param name="orderIDs"></param>
        /// <returns></returns>
        MoneyBill_LoadOrderIndex LoadOrder(OrderBillQueryParamsDto orderIDs);

        /// <summary>
        /// 加载付货补单数据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        PreSettlePayBillOutput LoadBill(long billNumberID);
        /// <summary>
        /// 单据红冲
        /// </summary>
        /// <param name="redWordParamsInput">单据红冲传入参数包含分库表ID及内码</param>
        /// <param name="skipconfirm">是否提示确认</param>
        /// <returns></returns>
        BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);
    }
}
