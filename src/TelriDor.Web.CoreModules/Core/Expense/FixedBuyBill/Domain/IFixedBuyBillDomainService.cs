/*
 * Domain contract with only Save and Pass for FixedBuyBillEntity, each returning a
 * BillHandleResult.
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
