using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill
{
    /// <summary>
    /// 销售订单接口
    /// </summary>
    public interface ISaleOrderBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<SaleOrder_SaveBillInput>, IBillAuditingAppService<SaleOrder_SaveBillInput>
    {
        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        SaleOrder_LoadBillDto LoadBill(long billNumberID);

        /// <summary>
        /// Batch loads sales orders for printing from a single id DTO.
        /// </summary>
        List<SaleOrder_LoadBillDto> BacthPrintBill(BillNumberIdDto billNumberIDList);
        /// <summary>
        /// 通过通知生成订单
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        SaleOrderWithPriceResponseBillDto LoadPriceResponseBill(PriceResponseBillInputDto dto);

        /// <summary>
        /// 推单采购
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="isSub"></param>
        void WriteBuyRequestData(IDbContext dbContext, long billnumberid, int billtype, bool isSub = false);

        /// <summary>
        /// 推单调拨
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <param name="handleResult"></param>
        void GenerateBillCore(long billnumberid, BillType billType, BillHandleResult handleResult);

        /// <summary>
        /// 批量保存生成的单据
        /// </summary>
        BillBatchHandleResult GenerateBill(List<SaleOrder_SaveBillInput> inputs, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type);
    }
}
