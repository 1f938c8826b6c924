/*
 * Declares the sale-order service. It saves a SaleOrder_SaveBillEntity, loads orders by number, by
 * query, or as a list of detail rows, generates a deposit bill of a given BillType, and imports
 * orders.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain
{
    public interface ISaleOrderBillDomainService
    {
        BillHandleResult Save(SaleOrder_SaveBillEntity entity);

        SaleOrder_LoadBillOutputEntity LoadBill(long billNumberID);

        /// <summary>
        /// The buy-order service declares the same OrderQueryInput-to-OrdersQueryEntity overload.
        /// </summary>
        OrdersQueryEntity LoadBill(OrderQueryInput input);

        List<SaleOrder_LoadBillOutputDetailEntity> LoadBillDetails(long billNumberID);
   
        BillHandleResult GenerateDepositBill(long billnumberID, BillType billtype);

        /// <summary>
        /// Returns an IHashObject rather than a typed entity for the given order number.
        /// </summary>
        IHashObject ExistsGenerateBuyOrderBill(long billnumberID);

        ResultInfo ImportBill(IDbContext dbContext, SaleOrder_SaveBillEntity entity);
    }
}
