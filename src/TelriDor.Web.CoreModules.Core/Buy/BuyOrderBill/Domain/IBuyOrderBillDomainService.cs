/*
 * Declares the buy-order service. It saves orders, loads them by number or through an
 * OrderQueryInput, generates orders in batches, creates a deposit bill of a given BillType, and
 * imports orders.
 */
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
    public interface IBuyOrderBillDomainService
    {
        BillHandleResult Save(BuyOrderBillEntity entity);

        BuyOrderBillOutputEntity LoadBill(long billNumberID);

        OrdersQueryEntity LoadBill(OrderQueryInput input);

        BillBatchHandleResult BatchGenerateSave(IList<BuyOrderBillEntity> entity);

        BillHandleResult GenerateDepositBill(long billnumberID, BillType billtype);

        /// <summary>
        /// GenBill takes a concrete DbContext, while ImportBill takes the IDbContext interface.
        /// </summary>
        BillBatchHandleResult GenBill(DbContext db, IList<BuyOrderBillEntity> entity);

        ResultInfo ImportBill(IDbContext dbContext, BuyOrderBillEntity entity);
   
    }
}
