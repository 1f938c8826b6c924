/*
 * Declares Save and Pass for a FixedBuyBillEntity, each returning a BillHandleResult; nothing is
 * loaded.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Expense.FixedBuyBill.Domain
{
    public interface IFixedBuyBillDomainService
    {
        BillHandleResult Save(FixedBuyBillEntity entity);

        BillHandleResult Pass(FixedBuyBillEntity entity);
    }
}
