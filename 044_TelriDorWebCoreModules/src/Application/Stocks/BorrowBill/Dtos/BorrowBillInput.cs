using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBill.Dtos.Validation;

namespace TelriDor.Web.CoreModules.Application.Stocks.BorrowBill.Dtos
{
    /// <summary>
    /// Input for the borrow bill; it carries only what BillEntityDto defines.
    /// </summary>
    public class BorrowBillInput : BillEntityDto
    {
        public BorrowBillInput()
        {
        }
    }
}
