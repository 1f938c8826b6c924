using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockExportBill.Domain
{
    /// <summary>
    /// "出货单据"领域对象
    /// </summary>
    public class StockExportBillEntity : StocksModules_IndexBaseModel
    {
    }
}
