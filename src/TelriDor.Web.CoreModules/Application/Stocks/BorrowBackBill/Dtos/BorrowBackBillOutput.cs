/*
 * Has only an empty constructor and no members, so it carries no bill data.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill.Dtos
{
    public class BorrowBackBillOutput
    {
        public BorrowBackBillOutput()
        {
        }
    }
}
