/*
 * Declares the application-level contract for the self-made profit bill. It covers loading a bill
 * by number or from a production plan, production order, BOM list or sale order. It also covers
 * reverse audit, syncing the last-estimate time, product cost calculation, checking before
 * generation, and generating price-response and sale-order bills. Every load method returns
 * SelfMadeProfitBillIndex_LoadBillDto, and the generation methods return lists of
 * GenBillOutputPro.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Sale.PriceResponseBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Sale.SaleOrder.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.Save;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit
{
    /// <summary>
    /// Through these base interfaces, saving is typed to SelfMadeProfitBillIndex_SaveDto and
    /// new-bill creation to the index load DTO and LoadBillBaseDto. The service also serves as a
    /// license identifier.
    /// </summary>
    public interface ISelfMadeProfitAppService : IBillBaseAppService, ISaveBillAppProvider<SelfMadeProfitBillIndex_SaveDto>, ILicenseIdentifier, INewBillAppProvider<SelfMadeProfitBillIndex_LoadBillDto, LoadBillBaseDto>
    {


        /// <summary>
        ///加载自制利润核算单
        /// </summary>
        SelfMadeProfitBillIndex_LoadBillDto LoadBill(long billNumberID, BillType billtype);

        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <param name="EID"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        ResultOutput ReverseAudit(long billnumberId, int EID, BillType billType);


        /// <summary>
        ///生产计划计算利润专用
        /// </summary>
        SelfMadeProfitBillIndex_LoadBillDto LoadPlanBill(long billnumberID, string DetailID, int KID);

        /// <summary>
        ///生产订单计算利润专用
        /// </summary>
        SelfMadeProfitBillIndex_LoadBillDto LoadOrderBill(long billnumberID, string DetailID, int KID);

        /// <summary>
        ///生产单没有发生变化就将自己的最新修订时间同步生产单的最新修订时间
        /// </summary>
        /// <param name="billnumberID"></param>
        void UpdateLastEstimateTime(long billnumberID);


        /// <summary>
        /// Loads a bill from a list of BomProfitParams and an operator ID.
        /// </summary>
        SelfMadeProfitBillIndex_LoadBillDto LoadBillByBom(List<BomProfitParams> BomTypes, int OperatorID);


        /// <summary>
        /// Returns void, so any cost it computes can only reach the caller by changing the DTO that
        /// was passed in.
        /// </summary>
        void CalcProductCostPrice(SelfMadeProfitBillIndex_LoadBillDto dto);

        /// <summary>
        /// Takes a bill number and a target bill type as an int, and reports through ResultOutput.
        /// </summary>
        ResultOutput CheckGenSelfMadeProfit(long billnumberID, int tobilltype);

        /// <summary>
        /// 生成请价响应
        /// </summary>
        /// <param name="generateAskResponsePriceBillInput"></param>
        /// <returns></returns>
        List<GenBillOutputPro> GenerateAskResponsePriceBill(GeneratePriceResponseBillInput generateAskResponsePriceBillInput);

        /// <summary>
        /// 生成销售订单
        /// </summary>
        /// <param name="generateSaleOrderBillInput"></param>
        /// <returns></returns>
        List<GenBillOutputPro> GenerateSaleOrderBill(GenerateSaleOrderBillInput generateSaleOrderBillInput);

        /// <summary>
        /// 销售订单生成利润单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        SelfMadeProfitBillIndex_LoadBillDto SaleOrderGenProfitBill(OrderBillInputDto input);
    }
}
