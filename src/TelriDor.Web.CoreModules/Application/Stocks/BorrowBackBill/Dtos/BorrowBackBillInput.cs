using TelriDor.Web.Core.Billings;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill.Dtos.Validation;

namespace TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill.Dtos
{
    /// <summary>
    /// Input for the borrow-return bill; all members come from BillInputDto.
    /// </summary>
    public class BorrowBackBillInput : BillInputDto
    {
        public BorrowBackBillInput()
        {
        }
    }
}
