using TelriDor.Web.FrameWorks.Runtime.Validation;

using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockImportBill.Dtos.Validation
{
    /// <summary>
    /// Declares a header validator class with no members or base type.
    /// </summary>
    public class StockImportBillHeaderValidator
    {

    }
}
