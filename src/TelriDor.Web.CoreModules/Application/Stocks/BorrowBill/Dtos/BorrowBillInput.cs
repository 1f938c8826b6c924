using TelriDor.Web.Core.Billings;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBill.Dtos.Validation;

namespace TelriDor.Web.CoreModules.Application.Stocks.BorrowBill.Dtos
{
    /// <summary>
    /// Input for the borrow bill; it carries only what BillInputDto defines.
    /// </summary>
    public class BorrowBillInput : BillInputDto
    {
        public BorrowBillInput()
        {
        }
    }
}
