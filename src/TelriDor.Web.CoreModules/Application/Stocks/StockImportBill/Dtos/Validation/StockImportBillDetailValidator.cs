/*
 * Declares a detail validator class with no members.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockImportBill.Dtos.Validation
{
    public class StockImportBillDetailValidator
    {

    }
}
