/*
 * Declares saving and passing a SaleExpenseDistributionBillEntity, each reported through a
 * BillHandleResult, and loading a SaleExpenseDistributionBillOutputEntity for a given long bill
 * number.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain
{
    public interface ISaleExpenseDistributionBillDomainService
    {
        BillHandleResult Save(SaleExpenseDistributionBillEntity entity);

        BillHandleResult Pass(SaleExpenseDistributionBillEntity entity);

        SaleExpenseDistributionBillOutputEntity LoadBill(long billNumberID);
    }
}
