/*
 * Domain contract for account credence bills: Save, Pass and LoadBill by id, plus SaveAndPass, the
 * only member that takes a caller-supplied IDbContext.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain
{
    public interface IAccountCredenceBillDomainService
    {
        BillHandleResult Save(AccountCredenceBillEntity entity);

        BillHandleResult Pass(AccountCredenceBillEntity entity);

        AccountCredenceBillOutputEntity LoadBill(long billNumberID);

        BillHandleResult SaveAndPass(IDbContext dbContext, AccountCredenceBillEntity entity);
    }
}
