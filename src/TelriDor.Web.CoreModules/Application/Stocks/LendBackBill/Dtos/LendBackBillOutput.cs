/*
 * Has only an empty constructor and no properties, so an instance carries no bill data.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Stocks.LendBackBill.Dtos;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Application.Stocks.LendBackBill.Dtos
{
    public class LendBackBillOutput
    {
        public LendBackBillOutput()
        {
        }
    }
}
