/*
 * Declares the buy-bill service. It saves, passes and loads bills by number, and imports a bill
 * through a caller-supplied IDbContext. It also handles audited bills: loading one for
 * modification by number and type, passing the audit, and revoking it.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    public interface IBuyBillDomainService
    {
        BillHandleResult Save(BuyBillEntity entity);
   
        BillHandleResult Pass(BuyBillEntity entity);

        BuyBill_LoadBillEntity LoadBill(long billNumberID);

        ResultInfo ImportBill(IDbContext dbContext, BuyBillEntity entity);

        BuyBill_LoadBillEntity LoadModifyAuditBill(long billNumberID, int billType);

        BillHandleResult PassAudit(BuyBillEntity entity);
        BillHandleResult RevokeAuditBill(BuyBillEntity buyBillEntity);
    }
  
}
