/*
 * Domain contract for buy expense distribution bills: Save and Pass return a BillHandleResult, and
 * LoadBill reads the matching output entity by bill number id.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain
{
    public interface IBuyExpenseDistributionBillDomainService
    {
        BillHandleResult Save(BuyExpenseDistributionBillEntity entity);

        BillHandleResult Pass(BuyExpenseDistributionBillEntity entity);
        BuyExpenseDistributionBillOutputEntity LoadBill(long billNumberID);
    }
}
