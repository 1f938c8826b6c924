/*
 * Declares the purchase order application service. It inherits the base, save and auditing
 * contracts over BuyOrderBillInput, but not the pass provider that the purchase bill service has.
 * It loads orders and builds them from sale order, request or ask-price inputs, reusing the
 * BuyBill DTO types for those inputs. It saves generated orders singly or as a list, and generates
 * PQSend bills from a list of number IDs, with separate check calls per number ID.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{

    /// <summary>
    /// 采购订单服务协议
    /// </summary>
    public interface IBuyOrderBillAppService :
        IBillBaseAppService,
        ISaveBillCoreAppProvider<Dtos.BuyOrderBillInput>,
        IBillAuditingAppService<Dtos.BuyOrderBillInput>
    {
        /// <summary>
        ///加载指定单据保存用的HashObject
        /// </summary>
        /// <param name="billNumberID">单据内码</param>
        /// <returns></returns>
        Dtos.BuyOrderBillOutput LoadBill(long billNumberID);

        /// <summary>
        /// 批量生成单据保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        BillBatchHandleResult BatchGenerateSave(Dtos.BuyOrderBillInput dto);
        /// <summary>
        /// There are three BatchGenerateSave overloads: a single input, a list, and a single input
        /// with an issuppliers flag.
        /// </summary>
        BillBatchHandleResult BatchGenerateSave(List<Dtos.BuyOrderBillInput> dtos);


        /// <summary>
        /// 销售订单转采购单加载单据方法
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Dtos.BuyOrderWithSaleOrderBillDto LoadSaleOrderBill(BuyBill.Dtos.OrderBillInputDto input);


        /// <summary>
        /// 请购单生成采购单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BuyOrderWithRequestBillDto LoadRequestBill(BuyBill.Dtos.RequestBillInputDto input);


        /// <summary>
        /// 询价转采购单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BuyOrderWithAskPriceBillDto LoadAskPriceBill(BuyBill.Dtos.AskPriceBillInputDto input);


        /// <summary>
        /// 批量保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        BillBatchHandleResult BatchGenerateSave(Dtos.BuyOrderBillInput dto, bool issuppliers);


        /// <summary>
        /// Takes the shared BillNumberIdDto and returns a list of BuyOrderBillOutput, the type
        /// LoadBill returns.
        /// </summary>
        List<Dtos.BuyOrderBillOutput> BacthPrintBill(Application.Common.Dtos.BillNumberIdDto billNumberIDList);

        /// <summary>
        /// Builds an order from a number ID and a BillType rather than from an input DTO.
        /// </summary>
        BuyOrderBillOutput GenBillByBuyQCReject(long billNumberId, BillType billType);


        /// <summary>
        /// The user ID and user name are passed as separate arguments, next to the parameter DTO.
        /// </summary>
        List<GenBillOutputPro> GenerateBuyPQSendBill(List<long> billnumberIds, int userId, string userName, Application.Buy.BuyOrderBill.Dtos.BuyOrderToBuyPQSendParams buyOrderToBuyPQSendParams);
        /// <summary>
        /// CheckGenPQSendBill and CheckGenBuyBill each take one number ID and return a
        /// ResultOutput. They are separate from the calls that generate the bills.
        /// </summary>
        ResultOutput CheckGenPQSendBill(long billnumberID);
        ResultOutput CheckGenBuyBill(long billnumberID);
    }
}
