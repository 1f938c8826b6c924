/*
 * Declares saving and passing an AccountCredenceBillEntity, each returning a BillHandleResult, and
 * loading its output entity by a long bill number.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain
{
    public interface IAccountCredenceBillDomainService
    {
        BillHandleResult Save(AccountCredenceBillEntity entity);

        BillHandleResult Pass(AccountCredenceBillEntity entity);

        AccountCredenceBillOutputEntity LoadBill(long billNumberID);
    }
}
