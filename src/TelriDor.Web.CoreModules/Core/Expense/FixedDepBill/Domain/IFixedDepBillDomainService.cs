/*
 * Domain contract with only Save and Pass for FixedDepBillEntity, each returning a
 * BillHandleResult.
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
