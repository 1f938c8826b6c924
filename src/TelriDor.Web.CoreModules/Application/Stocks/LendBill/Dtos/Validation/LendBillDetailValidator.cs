/*
 * Declares a lend-bill detail validator class with no validation members.
 */
namespace TelriDor.Web.CoreModules.Application.Stocks.LendBill.Dtos.Validation
{
    public class LendBillDetailValidator
    {
        public LendBillDetailValidator()
        {
        }
    }
}
