using TelriDor.Web.Core.Billings;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Stocks.LendBackBill.Dtos
{
    /// <summary>
    /// Input for the lend-return bill; it adds nothing to BillInputDto, so every field and check
    /// comes from the base.
    /// </summary>
    public class LendBackBillInput : BillInputDto
    {
        public LendBackBillInput()
        {
        }
    }
}
