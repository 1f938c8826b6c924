/*
 * Declares Save and Pass for an InComeBillEntity, each returning a BillHandleResult, and LoadBill
 * returning an InComeBillOutputEntity.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain
{
    public interface IInComeBillDomainService
    {
        BillHandleResult Save(InComeBillEntity entity);

        BillHandleResult Pass(InComeBillEntity entity);

        InComeBillOutputEntity LoadBill(long billNumberID);
    }
}
