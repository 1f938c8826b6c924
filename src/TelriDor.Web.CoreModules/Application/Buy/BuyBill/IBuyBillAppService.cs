/*
 * Declares the purchase bill application service. It inherits the base, save, pass and auditing
 * contracts over BuyBillInput. It adds loads by number ID, loads that build a purchase bill from
 * an order, request, ask-price or QC input, and saves that handle generated bills in batches.
 * Single operations return one BillResultOutput. The batch operations return a
 * BillBatchHandleResult or a list of GenBillOutputPro.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill
{
    /// <summary>
    /// All four base interfaces are closed over the same BuyBillInput, so one implementation must
    /// serve save, pass and auditing with that input type.
    /// </summary>
    public interface IBuyBillAppService :
        IBillBaseAppService,
        ISaveBillCoreAppProvider<Dtos.BuyBillInput>,
        IPassBillCoreAppProvider<Dtos.BuyBillInput>,
        IBillAuditingAppService<Dtos.BuyBillInput>
    {
        /// <summary>
        /// Takes the bill type as BillType, whereas LoadModifyAuditBill takes it as a plain int.
        /// </summary>
        BuyBill_LoadBillDto LoadBill(long billNumberID, BillType billtype);

        /// <summary>
        /// LoadOrderBill, LoadRequestBill and LoadAskPriceBill each take their own source-bill
        /// input DTO and return a matching WithXxxBill DTO.
        /// </summary>
        BuyBillWithOrderBillDto LoadOrderBill(Dtos.OrderBillInputDto input);

        BuyBillWithRequestBillDto LoadRequestBill(Dtos.RequestBillInputDto input);

        BuyBillWithAskPriceBillDto LoadAskPriceBill(Dtos.AskPriceBillInputDto input);

        BuyBill_LoadBillDto LoadQCBill(Dtos.LoadBuyQCBillInputDto dto);

        /// <summary>
        /// Dtos.BuyBill_LoadBillDto resolves to the same type that LoadQCBill returns, because the
        /// Dtos namespace is also imported by a using directive.
        /// </summary>
        Dtos.BuyBill_LoadBillDto QCGenBuyBill(Dtos.LoadBuyQCBillInputDto input);

        /// <summary>
        /// Has the same input and return types as LoadOrderBill.
        /// </summary>
        BuyBillWithOrderBillDto BuyOrderGenBuyBill(Dtos.OrderBillInputDto input);

        BuyBill_LoadBillDto LoadModifyAuditBill(long billNumberID, int billType);
        /// <summary>
        /// Declared on this interface in addition to the inherited auditing contract.
        /// </summary>
        BillResultOutput PassAudit(Dtos.BuyBillInput input);


        /// <summary>
        /// 红冲
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <param name="skipconfirm"></param>
        /// <returns></returns>
        BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);

        /// <summary>
        /// Returns the untyped IHashObject from Galbenia.Web.Script rather than a DTO.
        /// </summary>
        IHashObject ExistsGenerateBuyBill(long billnumberid);

        /// <summary>
        /// 批量生成单据保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        BillBatchHandleResult BatchGenerateSave(Dtos.BuyBillInput dto);
        /// <summary>
        /// An overload that adds the isSuppliers flag to the single-argument form above.
        /// </summary>
        BillBatchHandleResult BatchGenerateSave(Dtos.BuyBillInput dto, bool isSuppliers);


        /// <summary>
        /// 批量QC生成生成采购入库单
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        BillBatchHandleResult BatchQCBillGenerateSave(List<Dtos.BuyBillInput> dtos);


        /// <summary>
        /// 批量采购订单生成采购入库单
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        BillBatchHandleResult BatchBuyBillGenerateSave(List<Dtos.BuyBillInput> dtos, BillOperationType billOperationType);
        /// <summary>
        /// 批量采购订单生成采购入库单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        List<GenBillOutputPro> BatchBuyBillGenerateSave(Dtos.GenBuyBillInputDto input, BillOperationType billOperationType);

        /// <summary>
        /// Takes the shared BillNumberIdDto and returns a list of the same DTO type that LoadBill
        /// returns.
        /// </summary>
        List<Dtos.BuyBill_LoadBillDto> BacthPrintBill(Application.Common.Dtos.BillNumberIdDto dtos);
    }
}
