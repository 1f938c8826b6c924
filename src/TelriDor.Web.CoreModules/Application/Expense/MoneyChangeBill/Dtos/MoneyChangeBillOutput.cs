/*
 * Declares an empty output type with no members.
 */
namespace TelriDor.Web.CoreModules.Application.Expense.MoneyChangeBill.Dtos
{
    public class MoneyChangeBillOutput
    {
    }
}
