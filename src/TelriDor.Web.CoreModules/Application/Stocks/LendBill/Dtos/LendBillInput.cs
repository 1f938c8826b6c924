using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Stocks.LendBill.Dtos
{
    /// <summary>
    /// Lend-bill input with only the bill input base's fields (the bill's id and type).
    /// </summary>
    public class LendBillInput : BillInputDto
    {
    }
}
