/*
 * Takes an ExpenseBillInput and returns nothing, unlike the sale-back service, which returns an
 * ApiResponse.
 */
namespace TelriDor.Web.Api.OtherParameterTask.ExpenseBill
{
    public interface IApiExpenseBillService
    {
        void PackageParameter(CoreModules.Application.Expense.ExpenseBill.Dtos.ExpenseBillInput input);
    }
}
