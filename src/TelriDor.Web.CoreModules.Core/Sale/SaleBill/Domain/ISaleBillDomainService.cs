/*
 * Declares the sale-bill service. It saves, passes and loads bills, passes audits, loads a bill
 * for audit modification by number and type, and imports bills. It also covers promotions:
 * filtering them and saving, reloading and deleting pre-promotion data.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    public interface ISaleBillDomainService
    {
        BillHandleResult Save(SaleBillEntity entity);

        BillHandleResult Pass(SaleBillEntity entity);

        SaleBill_LoadBillOutputEntity LoadBill(long billNumberID);

        BillHandleResult PassAudit(SaleBillEntity entity);

        /// <summary>
        /// Runs on a caller-supplied IDbContext and returns ResultInfo rather than
        /// BillHandleResult.
        /// </summary>
        ResultInfo ImportBill(IDbContext dbContext, SaleBillEntity entity);

        SaleBill_LoadBillOutputEntity LoadModifyAuditBill(long billNumberID, int billType);

        BillHandleResult DoPromoCheckFilter(SaleBillEntity saleBill);

        BillHandleResult SaveBeforePromoteData(SaleBillEntity entity);

        SaleBill_LoadBillOutputEntity LoadBeforePromoBill(long BeforePromoBillnumberID);

        void DoDeletePromoBillHis(long beforePromoBillnumberID);
   
    }
}
