/*
 * Declares saving and passing a BuyExpenseDistributionBillEntity, each reported through a
 * BillHandleResult, and loading a BuyExpenseDistributionBillOutputEntity for a given long bill
 * number.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain
{
    public interface IBuyExpenseDistributionBillDomainService
    {
        BillHandleResult Save(BuyExpenseDistributionBillEntity entity);

        BillHandleResult Pass(BuyExpenseDistributionBillEntity entity);

        BuyExpenseDistributionBillOutputEntity LoadBill(long billNumberID);
    }
}
