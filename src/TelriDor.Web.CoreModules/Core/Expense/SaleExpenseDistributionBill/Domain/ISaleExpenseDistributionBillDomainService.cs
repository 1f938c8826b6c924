/*
 * Contract for the sale expense distribution bill. Save and post take the editable
 * SaleExpenseDistributionBillEntity, while loading by a long bill number ID returns the separate
 * SaleExpenseDistributionBillOutputEntity type.
 */
using TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain;
using TelriDor.Web.Core.Billings;
namespace TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain
{
   public interface ISaleExpenseDistributionBillDomainService
    {
        //保存
        BillHandleResult Save(SaleExpenseDistributionBillEntity entity);

        //过账
        BillHandleResult Pass(SaleExpenseDistributionBillEntity entity);

        //加载单据
        SaleExpenseDistributionBillOutputEntity LoadBill(long billNumberID);
    }
}
