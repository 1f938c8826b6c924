/*
 * Declares Save and Pass for a CashExpenseBillEntity, each returning a BillHandleResult, and
 * LoadBill returning its output entity by number.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain
{
    public interface ICashExpenseBillDomainService
    {
        BillHandleResult Save(CashExpenseBillEntity entity);

        BillHandleResult Pass(CashExpenseBillEntity entity);

        CashExpenseBillOutputEntity LoadBill(long billNumberID);
    }
}
