using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill.Dtos;
using TelriDor.Web.Models.Bill.AssemblyModules;

namespace TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill.Dtos
{
    /// <summary>
    /// Empty output shape for the borrow-return bill.
    /// </summary>
    public class BorrowBackBillOutput
    {
        public BorrowBackBillOutput()
        {
        }
    }
}
