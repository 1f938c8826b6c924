using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Domain
{
    /// <summary>
    /// Stock transfer bill: the stock index header, as its save and post take it.
    /// </summary>
    public class StockAllotBillEntity : StocksModules_IndexBaseModel
    {
    }
}
