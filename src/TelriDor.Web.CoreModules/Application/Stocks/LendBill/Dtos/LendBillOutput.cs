/*
 * Declares an empty lend-bill output type with no fields.
 */
namespace TelriDor.Web.CoreModules.Application.Stocks.LendBill.Dtos
{
    public class LendBillOutput
    {
    }
}
