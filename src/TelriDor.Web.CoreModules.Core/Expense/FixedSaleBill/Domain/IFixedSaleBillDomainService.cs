/*
 * Declares Save and Pass for a FixedSaleBillEntity, each returning a BillHandleResult; nothing is
 * loaded.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Expense.FixedSaleBill.Domain
{
    public interface IFixedSaleBillDomainService
    {
        BillHandleResult Save(FixedSaleBillEntity entity);

        BillHandleResult Pass(FixedSaleBillEntity entity);
    }
}
