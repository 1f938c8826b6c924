/*
 * Declares Save and Pass for a FixedDepBillEntity, each returning a BillHandleResult; nothing is
 * loaded.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Expense.FixedDepBill.Domain
{
    public interface IFixedDepBillDomainService
    {
        BillHandleResult Save(FixedDepBillEntity entity);

        BillHandleResult Pass(FixedDepBillEntity entity);
    }
}
