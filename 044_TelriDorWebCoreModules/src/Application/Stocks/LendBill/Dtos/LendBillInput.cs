using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Stocks.LendBill.Dtos
{
    /// <summary>
    /// Empty lend-bill input with only base fields.
    /// </summary>
    public class LendBillInput : BillEntityDto
    {
    }
}
