/*
 * Declares a header validator class with no members or base type.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;

using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockExportBill.Dtos.Validation
{
    public class StockExportBillHeaderValidator
    {

    }
}
