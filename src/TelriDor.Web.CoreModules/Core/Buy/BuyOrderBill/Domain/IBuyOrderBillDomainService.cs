/*
 * Domain contract for buy order bills. Besides Save and two LoadBill overloads, by id or by
 * OrderQueryInput, it covers batch saving, generating deposit, payment and prepay bills from an
 * order id, importing, loading details, and BacthPrintBill, which loads by id on a passed
 * IDbContext.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
    public interface IBuyOrderBillDomainService
    {
        BillHandleResult Save(BuyOrderBillEntity entity);

        BuyOrderBillOutputEntity LoadBill(long billNumberID);

        /// <summary>
        /// This overload returns an OrdersQueryEntity, not the BuyOrderBillOutputEntity returned by
        /// the id overload.
        /// </summary>
        OrdersQueryEntity LoadBill(OrderQueryInput input);

        /// <summary>
        /// billOperationType defaults to BillOperationType.BatchGenBill when the caller omits it.
        /// </summary>
        BillBatchHandleResult BatchGenerateSave(IList<BuyOrderBillEntity> entity, BillOperationType billOperationType = BillOperationType.BatchGenBill);

        BillHandleResult GenerateDepositBill(long billnumberID, BillType billtype);

        BillHandleResult AutoPostPaymentBill(long billnumberID);

        /// <summary>
        /// Returns a fully qualified BillResultOutput, unlike the BillHandleResult that
        /// GenerateDepositBill and AutoPostPaymentBill return.
        /// </summary>
        TelriDor.Web.Core.Billings.BillResultOutput AutoPostPrePayBill(long billnumberID);
        BillBatchHandleResult GenBill(IDbContext db, IList<BuyOrderBillEntity> entity);

        ResultInfo ImportBill(IDbContext dbContext, BuyOrderBillEntity entity);

        List<BuyOrderBillOutputDetailEntity> LoadBillDetails(long billNumberID);


        BuyOrderBillOutputEntity BacthPrintBill(long billNumberID, IDbContext conn);
    }
}
