using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Domain
{
    /// <summary>
    /// "进货单据"领域对象
    /// </summary>
    public class StockImportBillEntity : StocksModules_IndexBaseModel
    {
    }
}
