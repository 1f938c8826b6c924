/*
 * Domain contract for cash expense bills: Save, Pass and LoadBill, plus AllModifySave, which takes
 * a DbConnection.IDbContext, and AllModifyPass, which takes no arguments.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain
{
    public interface ICashExpenseBillDomainService
    {
        BillHandleResult Save(CashExpenseBillEntity entity);
        BillHandleResult Pass(CashExpenseBillEntity entity);
        CashExpenseBillOutputEntity LoadBill(long billNumberID);
        BillHandleResult AllModifySave(CashExpenseBillEntity entity, DbConnection.IDbContext db);
        BillHandleResult AllModifyPass();
    }
}
