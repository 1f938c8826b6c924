/*
 * Carries the expense page's parameters, all inherited from the bill base.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Expense.ExpenseBill
{
    public class ExpenseBillPageParams : BillPageBaseParams
    {

    }
}
