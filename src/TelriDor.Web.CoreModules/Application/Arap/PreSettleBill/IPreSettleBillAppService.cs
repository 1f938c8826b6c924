/*
 * Covers PreSettleBill loading by bill number id and building from selected orders, which turns an
 * OrderBillQueryParamsDto into a MoneyBill_LoadOrderIndex. It also covers red-word reversal, which
 * takes a BillAuditRedWordPageParam and an optional skipconfirm flag that defaults to false.
 */
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Arap.PreSettleBill
{
    /// <summary>
    /// Save, pass and auditing here are the Core variants closed over PreSettleBillInput, alongside
    /// IBillBaseAppService and ILicenseIdentifier.
    /// </summary>
    public interface IPreSettleBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<PreSettleBillInput>, ILicenseIdentifier, IPassBillCoreAppProvider<PreSettleBillInput>, IBillAuditingAppService<PreSettleBillInput>
    {
        /// <summary>
        /// 查找加载单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        PreSettleBillOutput LoadBill(long billNumberID);

        /// <summary>
        ///     按所特定的预收编号查询相关的单据
        /// </summary>
        /// <param name="orderIDs">特定预收的订单编号数组</param>
        /// <returns></returns>
        MoneyBill_LoadOrderIndex LoadOrder(OrderBillQueryParamsDto orderIDs);

        /// <summary>
        ///     单据红冲
        /// </summary>
        /// <param name="redWordParamsInput">单据红冲传入参数包含分库表ID及内码</param>
        /// <param name="skipconfirm">是否提示确认</param>
        /// <returns></returns>
        BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);
    }
}
