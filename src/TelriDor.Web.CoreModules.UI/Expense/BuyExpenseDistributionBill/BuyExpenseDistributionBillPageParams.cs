/*
 * Bill page parameter type for this page, adding no members to its base.
 */
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.CoreModules.UI.Expense.BuyExpenseDistributionBill
{
    public class BuyExpenseDistributionBillPageParams: BillPageBaseParams
    {
    }
}
