/*
 * Provides GatheringBill operations: load by bill number id, and a build from selected orders that
 * turns an OrderBillQueryParamsDto into a MoneyBill_LoadOrderIndex. It also covers a
 * multi-currency rebalance, a delete step, red-word reversal with an optional skipconfirm
 * defaulting to false, and batch generation from source bill ids.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Arap.GatheringBill
{
    /// <summary>
    /// Base contracts span base, Core save, pass, auditing and license, all over
    /// GatheringBillInput.
    /// </summary>
    public interface IGatheringBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<GatheringBillInput>, ILicenseIdentifier, IPassBillCoreAppProvider<GatheringBillInput>
        , IBillAuditingAppService<GatheringBillInput>
    {
        /// <summary>
        /// 加载收款
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <returns></returns>
        GatheringBillOutput LoadBill(long billNumberID);

        /// <summary>
        /// 预收核销生成收款单
        /// </summary>
        /// <param name="orderIDs">特定预付的订单编号数组</param>
        /// <returns></returns>
        MoneyBill_LoadOrderIndex LoadOrder(OrderBillQueryParamsDto orderIDs);

        /// <summary>
        /// 重算多币别单据,收款单
        /// </summary>
        /// <returns></returns>
        BillResultOutput PassReBalance(GatheringBillInput input);

        /// <summary>
        /// Takes the full GatheringBillInput rather than an id, and reports through
        /// BillResultOutput like the other write operations here.
        /// </summary>
        BillResultOutput DeleteProcess(GatheringBillInput input);

        /// <summary>
        ///审核统一反审核接口,调用
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <param name="skipconfirm"></param>
        /// <returns></returns>
        BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);

        /// <summary>
        /// Takes the source bills as an IList&lt;BillIDEntity&gt; plus five int settings named AID,
        /// IsPost, EID, DID and GridCount, and returns an IList of CreateBillResultOutput.
        /// </summary>
        IList<CreateBillResultOutput> BatchGenGatheringBill(int AID, int IsPost, int EID, int DID, int GridCount,
            IList<BillIDEntity> sourceBill);
    }
}
