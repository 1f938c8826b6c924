/*
 * Rest of the partial price response bill contract: writing sale data, two LoadBill overloads, and
 * importing a bill through a caller-supplied IDbContext.
 */
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain
{
    public partial interface IPriceResponseBillDomainService
    {
        /// <summary>
        /// Works through the IDbContext the caller passes in rather than one of its own; the bill
        /// is identified by its ID together with a BillType.
        /// </summary>
        void WriteSaleData(IDbContext dbContext, long billnumberId, BillType billType);

        //审核后请求数据
        void WriteSaleDataDone(IDbContext dbContext, long billnumberId, BillType billType);

        PriceResponseBillOutput LoadBill(long billNumberID);

        /// <summary>
        /// This overload loads from an OrderQueryInput instead of a bill number ID and returns the
        /// same PriceResponseBillOutput type.
        /// </summary>
        PriceResponseBillOutput LoadBill(OrderQueryInput input);

        //加载导入单据
        TelriDor.ResultInfo ImportBill(IDbContext dbContext, PriceResponseBillEntity doMainContext);
    }
}
