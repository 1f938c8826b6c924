/*
 * Contract for sale order bills, from saving and several load shapes through generating and
 * auto-posting follow-on bills. LoadBill is overloaded: by bill number ID it returns
 * SaleOrder_LoadBillOutputEntity, and by OrderQueryInput it returns OrdersQueryEntity. The
 * auto-post steps take the sale order's bill number ID. AutoPostGatherBill returns
 * BillHandleResult, while the pre-bill, buy-bill and sale-bill steps return BillResultOutput, and
 * AutoPostSaleBill also needs an IPassVchBatch helper. BacthPrintBill, ImportBill and
 * WriteBuyRequestData work on a database context passed in by the caller.
 */
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Common;
using Galbenia.Web.Script;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Models;
using System.Collections.Generic;


namespace TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain
{
    public interface ISaleOrderBillDomainService
    {
        // 保存
        BillHandleResult Save(SaleOrder_SaveBillEntity entity);

        // 加载修改单据
        SaleOrder_LoadBillOutputEntity LoadBill(long billNumberID);

        //加载打印单据
        SaleOrder_LoadBillOutputEntity BacthPrintBill(long billNumberID, IDbContext db);

        //加载详细单据
        OrdersQueryEntity LoadBill(OrderQueryInput input);

        //加载详细单据(return only details)
        List<SaleOrder_LoadBillOutputDetailEntity> LoadBillDetails(long billNumberID);

        //生成预收单
        BillHandleResult GenerateDepositBill(long billnumberID,BillType billtype);

        //自动过账收款单
        BillHandleResult AutoPostGatherBill(long billnumberID);

        //自动过账预收单，生成资金流水【提交WrireExtData】
        BillResultOutput AutoPostPreBill(long billnumberID);

        //自动过账采购订单请求，如果有供应商
        BillResultOutput AutoPostBuyBill(long billnumberID);

        /// <summary>
        /// 自动过账销售单
        /// 分页包装运算
        /// </summary>
        BillResultOutput AutoPostSaleBill(long billnumberID, IPassVchBatch helper);

        //存在生成单据
        IHashObject ExistsGenerateBuyOrderBill(long billnumberID);

        //加载导入单据
        TelriDor.ResultInfo ImportBill(IDbContext dbContext, SaleOrder_SaveBillEntity entity);

        /// <summary>
        /// 生成订单采购请求单
        /// </summary>
        void WriteBuyRequestData(IDbContext dbContext, long billnumberid, int billtype, bool isSub = false);

        /// <summary>
        /// 加載生成單據明細
        /// </summary>
        /// <param name="ids">主鍵被使用(_workViewDto.GenerateIds)</param>
        List<SaleOrder_LoadBillOutputDetailEntity> LoadBillDetailsByIds(string ids);
        /// <summary>
        /// Returns dynamic, so the result's members are bound at run time, and a misspelled member
        /// fails only when it is used.
        /// </summary>
        dynamic LoadBillIndexById(long id);
    }
}
