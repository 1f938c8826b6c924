/*
 * Declares Save and Pass for an ExpenseBillEntity, each returning a BillHandleResult, and LoadBill
 * returning an ExpenseBillOutputEntity.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain
{
    public interface IExpenseBillDomainService
    {
        BillHandleResult Save(ExpenseBillEntity entity);

        BillHandleResult Pass(ExpenseBillEntity entity);

        ExpenseBillOutputEntity LoadBill(long billNumberID);
    }
}
