/*
 * Page parameters for this bill page, adding nothing to BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Expense.SaleExpenseDistributionBill
{
    public class SaleExpenseDistributionBillPageParams : BillPageBaseParams
    {
       
    }
}
