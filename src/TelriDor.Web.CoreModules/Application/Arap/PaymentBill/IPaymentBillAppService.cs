/*
 * Mirrors the GatheringBill service member for member: load, order-based build into a
 * MoneyBill_LoadOrderIndex, multi-currency rebalance, delete, red-word reversal and batch
 * generation. The payment input and output types take the place of the gathering ones.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Arap.PaymentBill
{
    /// <summary>
    /// Inherits base, Core save, pass, auditing and license contracts over PaymentBillInput.
    /// </summary>
    public interface IPaymentBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<PaymentBillInput>, ILicenseIdentifier, IPassBillCoreAppProvider<PaymentBillInput>, IBillAuditingAppService<PaymentBillInput>
    {
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <returns></returns>
        PaymentBillOutput LoadBill(long billNumberID);

        /// <summary>
        /// 预付核销生成付款单
        /// </summary>
        /// <param name="orderIDs">特定预付的订单编号数组</param>
        /// <returns></returns>
        MoneyBill_LoadOrderIndex LoadOrder(OrderBillQueryParamsDto orderIDs);

        /// <summary>
        /// 重算多币别单据,付款单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput PassReBalance(PaymentBillInput input);

        /// <summary>
        /// Takes the whole PaymentBillInput rather than an id, and reports through
        /// BillResultOutput.
        /// </summary>
        BillResultOutput DeleteProcess(PaymentBillInput input);

         /// <summary>
         /// When a call is made through this interface type and skipconfirm is omitted, the value
         /// is filled in from this declaration's default of false.
         /// </summary>
         BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);

        /// <summary>
        /// Uses the same parameter list as the gathering batch generator: source bills as
        /// BillIDEntity items plus the int settings AID, IsPost, EID, DID and GridCount.
        /// </summary>
        IList<CreateBillResultOutput> BatchGenPaymentBill(int AID, int IsPost, int EID, int DID, int GridCount,
            IList<BillIDEntity> sourceBill);
    }
}
