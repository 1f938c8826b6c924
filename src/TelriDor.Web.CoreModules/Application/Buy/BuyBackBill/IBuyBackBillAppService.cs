/*
 * Describes BuyBackBill operations: load by bill number id, red-word reversal with an optional
 * skipconfirm defaulting to false, and a print batch that takes a BillNumberIdDto and returns a
 * List<BuyBackBillOutput>. LoadAllModifyBill yields a single BuyBackBillOutput from one bill
 * number id.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using System.Collections.Generic;
using TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBackBill
{
    /// <summary>
    /// Inherits the base, Core save, pass, auditing and license contracts over BuyBackBillInput, so
    /// its own members add only loading, printing and reversal.
    /// </summary>
    public interface IBuyBackBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<BuyBackBillInput>, ILicenseIdentifier , IPassBillCoreAppProvider<BuyBackBillInput>, IBillAuditingAppService<BuyBackBillInput>
    {
        /// <summary>
        /// 根据单据编号查找单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        BuyBackBillOutput LoadBill(long billNumberID);

        /// <summary>
        /// 采购退货单冲销
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <param name="skipconfirm"></param>
        BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);

        /// <summary>
        /// 批量打印对应的退货单
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        List<BuyBackBillOutput> BacthPrintBill(BillNumberIdDto dtos);

        /// <summary>
        /// 加载正退货单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        BuyBackBillOutput LoadAllModifyBill(long billnumberID);
    }
}
