using Galbenia.Web.Script;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleBill
{
    /// <summary>
    /// 销售接口
    /// </summary>
    public interface ISaleBillAppService : ISaveBillCoreAppProvider<SaleBillInput>, IBillBaseAppService, IBillAuditingAppService<SaleBillInput>
    {
        #region 方法

        /// <summary>
        /// 审核销售单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput Pass(SaleBillInput input);

        /// <summary>
        /// 获取销售单单据信息
        /// </summary>
        /// <param name="billNumberID">销售单id</param>
        /// <returns></returns>
        SaleBill_LoadBillDto LoadBill(long billNumberID);

        /// <summary>
        /// 获取订货单信息
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        SaleBillWithOrderBillDto LoadOrderBill(OrderBillInputDto input);

        /// <summary>
        /// 获取应季申请销售单信息
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        SaleBillWithPriceResponseBillDto LoadPriceResponseBill(PriceResponseBillInputDto input);

        /// <summary>
        /// 审核销售单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BillResultOutput PassAudit(SaleBillInput input);

        /// <summary>
        /// 获取修改审核单信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        SaleBill_LoadBillDto LoadModifyAuditBill(long billNumberID, int billType);

        /// <summary>
        /// 促销赠品计算
        /// </summary>
        /// <param name="saleBill"></param>
        /// <returns></returns>
        BillHandleResult DoPromoCheckFilter(SaleBillInput saleBill);

        /// <summary>
        /// Saves the sale bill before promotion so the process can be resumed through
        /// LoadBeforePromoBill. Clean it up through DoDeletePromoBillHis afterwards.
        /// </summary>
        BillResultOutput SaveBeforePromoteData(SaleBillInput input);

        /// <summary>
        /// 获取到打折促销过程中的销售单
        /// </summary>
        /// <param name="beforePromoBillnumberID"></param>
        /// <returns></returns>
        SaleBill_LoadBillDto LoadBeforePromoBill(long beforePromoBillnumberID);

        /// <summary>
        /// Deletes the bill saved before promotion under the given id. It has no return value, so a
        /// missing id gives no signal.
        /// </summary>
        void DoDeletePromoBillHis(long beforePromoBillnumberID);

        /// <summary>
        /// 冲红操作
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <returns></returns>
        BillResultOutput RedWord(CommonModules.PageParam.Selectors.BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);

        /// <summary>
        /// Batch loads sale bills for printing. One DTO carries every id, so printing needs a
        /// single call.
        /// </summary>
        List<SaleBill_LoadBillDto> BacthPrintBill(BillNumberIdDto billNumberIDList);

        /// <summary>
        /// Returns an untyped hash object rather than a DTO. Callers read its keys by name, so
        /// renaming keys on either side breaks them silently.
        /// </summary>
        IHashObject ExistsGenerateSaleBill(long billnumberid);

        /// <summary>
        /// Saves bills built from one input in a batch. The batch result type reports the outcome
        /// per item rather than one pass/fail.
        /// </summary>
        BillBatchHandleResult BatchGenerateSave(SaleBillInput dto);

        #endregion 方法
    }
}
