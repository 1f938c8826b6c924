/*
 * Holds no data: there is only an empty constructor and no properties.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Stocks.BorrowBill.Dtos
{
    public class BorrowBillOutput
    {
        public BorrowBillOutput()
        {
        }
    }
}
